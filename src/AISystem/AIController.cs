/*
 * An AI asset: named parameters, states and triggers. Each state holds actions and transitions; a
 * transition leads to another state and is guarded by conditions. The first state is where a
 * runtime controller starts. A runtime controller works on its own copy (Clone), so owners of the
 * same asset keep their own parameter values and node state.
 *
 * The asset is a ScriptableObject file (path + ".asset", read from Resources "<path>.json") that the
 * engine fills by its serialized fields below; the graph (Parameters, States, Triggers) is read
 * from them when first needed. Example:
 *
 *   {
 *     "m_Script": "AISystem.AIController",
 *     "parameters": [ { "type": "GameObjectParameter", "name": "Target", "value": "" } ],
 *     "states": [
 *       { "name": "Wait", "actions": [],
 *         "transitions": [ { "to": "Chase", "conditions": [
 *           { "type": "IsNull", "fields": [ "target=Target", "equals=false" ] } ] } ] },
 *       { "name": "Chase", "actions": [ { "type": "MovePos", "fields": [ "targetPos=TargetPos" ] } ],
 *         "transitions": [ ... ] }
 *     ],
 *     "triggers": [ { "type": "OnDamage", "fields": [ "isBackAttack=True" ], "transitions": [ ... ] } ]
 *   }
 *
 * Parameters, conditions, actions and triggers are named by their class (short or full name). A
 * field is "name=value": strings as they stand, numbers, true/false, enum members by name (or
 * number), Vector2/Vector3 and MinMax as numbers joined by commas ("1,0,1", "0.5,2"). A transition
 * names its target state in "to".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using AISystem.Action;

namespace AISystem
{
	public class AIController : ScriptableObject
	{
		[Serializable]
		public class ParameterEntry
		{
			public string type;
			public string name;
			public string value;
		}

		[Serializable]
		public class NodeEntry
		{
			public string type;
			public List<string> fields = new List<string>();
		}

		[Serializable]
		public class TransitionEntry
		{
			public string to;
			public List<NodeEntry> conditions = new List<NodeEntry>();
		}

		[Serializable]
		public class StateEntry
		{
			public string name;
			public List<NodeEntry> actions = new List<NodeEntry>();
			public List<TransitionEntry> transitions = new List<TransitionEntry>();
		}

		[Serializable]
		public class TriggerEntry : NodeEntry
		{
			public List<TransitionEntry> transitions = new List<TransitionEntry>();
		}

		// The asset file's form.
		public List<ParameterEntry> parameters = new List<ParameterEntry>();
		public List<StateEntry> states = new List<StateEntry>();
		public List<TriggerEntry> triggers = new List<TriggerEntry>();

		// The graph that a runtime controller runs.
		public List<NamedParameter> Parameters { get; } = new List<NamedParameter>();
		public List<State> States { get; } = new List<State>();
		public List<BaseTrigger> Triggers { get; } = new List<BaseTrigger>();

		bool isRead;

		/// <summary>
		/// The first parameter of that name, or null.
		/// </summary>
		public NamedParameter GetParameter(string name)
		{
			Read();
			return Parameters.Find(p => p.name == name);
		}

		/// <summary>
		/// A copy of the graph with new parameters, nodes and states.
		/// </summary>
		public AIController Clone()
		{
			Read();

			var copy = ScriptableObject.CreateInstance<AIController>();
			copy.name = name;
			copy.isRead = true;

			foreach (var parameter in Parameters)
			{
				copy.Parameters.Add(parameter.Clone());
			}

			var stateMap = new Dictionary<State, State>();
			foreach (var state in States)
			{
				var s = new State();
				s.name = state.name;
				stateMap[state] = s;
				copy.States.Add(s);
			}
			foreach (var state in States)
			{
				foreach (var action in state.actions)
				{
					stateMap[state].actions.Add((BaseAction)action.Clone());
				}
				foreach (var transition in state.transitions)
				{
					stateMap[state].transitions.Add(transition.Clone(stateMap));
				}
			}

			foreach (var trigger in Triggers)
			{
				var t = (BaseTrigger)trigger.Clone();
				t.transitions = new List<Transition>();
				foreach (var transition in trigger.transitions)
				{
					t.transitions.Add(transition.Clone(stateMap));
				}
				copy.Triggers.Add(t);
			}

			return copy;
		}

		/// <summary>
		/// Every action, condition and trigger of the graph.
		/// </summary>
		public List<BaseNode> GetNodes()
		{
			Read();

			var nodes = new List<BaseNode>();
			foreach (var state in States)
			{
				nodes.AddRange(state.actions);
				foreach (var transition in state.transitions)
				{
					nodes.AddRange(transition.conditions);
				}
			}
			foreach (var trigger in Triggers)
			{
				nodes.Add(trigger);
				foreach (var transition in trigger.transitions)
				{
					nodes.AddRange(transition.conditions);
				}
			}
			return nodes;
		}

		/// <summary>
		/// Reads the file's entries into the graph, once.
		/// </summary>
		void Read()
		{
			if (isRead)
			{
				return;
			}
			isRead = true;

			foreach (var entry in parameters)
			{
				var parameter = (NamedParameter)Create(entry.type, typeof(NamedParameter));
				parameter.name = entry.name;
				if (!string.IsNullOrEmpty(entry.value))
				{
					SetField(parameter, "Value", entry.value);
				}
				Parameters.Add(parameter);
			}

			var byName = new Dictionary<string, State>();
			foreach (var entry in states)
			{
				var state = new State();
				state.name = entry.name;
				States.Add(state);
				byName[entry.name] = state;
			}
			for (int i = 0; i < states.Count; i++)
			{
				foreach (var action in states[i].actions)
				{
					States[i].actions.Add((BaseAction)CreateNode(action, typeof(BaseAction)));
				}
				foreach (var transition in states[i].transitions)
				{
					States[i].transitions.Add(ReadTransition(transition, byName));
				}
			}

			foreach (var entry in triggers)
			{
				var trigger = (BaseTrigger)CreateNode(entry, typeof(BaseTrigger));
				foreach (var transition in entry.transitions)
				{
					trigger.transitions.Add(ReadTransition(transition, byName));
				}
				Triggers.Add(trigger);
			}
		}

		Transition ReadTransition(TransitionEntry entry, Dictionary<string, State> byName)
		{
			State target;
			if (!byName.TryGetValue(entry.to ?? "", out target))
			{
				throw new FormatException("AI asset " + name + ": no state named \"" + entry.to + "\"");
			}

			var transition = new Transition();
			transition.to = target;
			foreach (var condition in entry.conditions)
			{
				transition.conditions.Add((BaseCondition)CreateNode(condition, typeof(BaseCondition)));
			}
			return transition;
		}

		object CreateNode(NodeEntry entry, Type baseType)
		{
			object node = Create(entry.type, baseType);
			foreach (var field in entry.fields)
			{
				int at = field.IndexOf('=');
				if (at < 0)
				{
					throw new FormatException("AI asset " + name + ": field \"" + field + "\" of " + entry.type + " is not name=value");
				}
				SetField(node, field.Substring(0, at).Trim(), field.Substring(at + 1));
			}
			return node;
		}

		/// <summary>
		/// A new object of the named class. As when the engine reads an asset, its serializable
		/// class fields that are still null get an object of their own.
		/// </summary>
		object Create(string typeName, Type baseType)
		{
			foreach (Type type in typeof(AIController).Assembly.GetTypes())
			{
				if (type.IsAbstract || !baseType.IsAssignableFrom(type) || (type.Name != typeName && type.FullName != typeName))
				{
					continue;
				}

				object node = Activator.CreateInstance(type);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					Type fieldType = field.FieldType;
					if (field.GetValue(node) == null && fieldType.IsClass && fieldType.IsDefined(typeof(SerializableAttribute), false) && fieldType != typeof(string)
						&& !typeof(UnityEngine.Object).IsAssignableFrom(fieldType) && fieldType.GetConstructor(Type.EmptyTypes) != null)
					{
						field.SetValue(node, Activator.CreateInstance(fieldType));
					}
				}
				return node;
			}
			throw new FormatException("AI asset " + name + ": no " + baseType.Name + " named \"" + typeName + "\"");
		}

		void SetField(object node, string fieldName, string text)
		{
			FieldInfo field = node.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
			if (field == null)
			{
				throw new FormatException("AI asset " + name + ": " + node.GetType().Name + " has no field " + fieldName);
			}
			field.SetValue(node, ParseValue(field.FieldType, text));
		}

		static object ParseValue(Type type, string text)
		{
			if (type == typeof(string))
			{
				return text;
			}
			text = text.Trim();
			if (type == typeof(int))
			{
				return int.Parse(text, CultureInfo.InvariantCulture);
			}
			if (type == typeof(float))
			{
				return float.Parse(text, CultureInfo.InvariantCulture);
			}
			if (type == typeof(bool))
			{
				return bool.Parse(text);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, text, true);
			}

			if (type != typeof(Vector2) && type != typeof(Vector3) && type != typeof(MinMax))
			{
				throw new NotSupportedException("AI asset: fields of type " + type.Name + " can't be written in the file");
			}

			string[] parts = text.Split(',');
			var n = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				n[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
			}
			if (type == typeof(Vector2))
			{
				return new Vector2(n[0], n[1]);
			}
			if (type == typeof(MinMax))
			{
				var range = new MinMax();
				range.min = n[0];
				range.max = n[1];
				return range;
			}
			return new Vector3(n[0], n[1], n[2]);
		}
	}
}
