// Stands in for the Unity engine: GameObject, the scene node holding a Transform and components, with its
// active state, name, tag and layer, component look-up, messages and the scene searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal bool m_Live;
		[NonSerialized] internal bool m_Destroying;
		[NonSerialized] internal bool m_Placeholder;   // made by Placeholders, or a copy of such
		[NonSerialized] string m_Tag = "Untagged";
		[NonSerialized] int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		// live: part of the scene at once; otherwise an asset (placeholder) or a clone being built
		internal GameObject(string name, bool live)
		{
			m_Name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (live) Engine.AddLive(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			// Any string is kept here, and null or empty becomes Untagged, whereas Unity rejects a
			// tag that is not defined in its tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for any
			// other value.
			set { m_Layer = value; }
		}

		// --- active state ---------------------------------------------------------------------

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_Live && !m_Destroyed && ActiveChain(); }
		}


		// active, as are all its parents (live or not)
		internal bool ActiveChain()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject g = t.m_GameObject;
				if (!g.m_ActiveSelf || g.m_Destroying) return false;
			}
			return true;
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			Engine.RefreshTree(this);
		}

		// --- components -----------------------------------------------------------------------

		public Component AddComponent(Type componentType)
		{
			if (componentType == null) throw new ArgumentNullException("componentType");
			if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType.Name);
				return null;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			c.m_IsAsset = m_IsAsset;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) Engine.RefreshBehaviour(mb);
			return c;
		}

		// the component class of that name (Unity 4's AddComponent(string))
		public Component AddComponent(string className)
		{
			Type type = Placeholders.ComponentType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: no component class named " + className);
				return null;
			}
			return AddComponent(type);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			foreach (Component c in ComponentsInChildren(typeof(T), false)) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (Component c in ComponentsInChildren(typeof(T), includeInactive)) list.Add((T)(object)c);
			return list.ToArray();
		}

		// depth first, this object first; inactive objects only when asked for
		internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !ActiveChain()) yield break;
			foreach (Component c in m_Components.ToArray())
				if (type.IsInstanceOfType(c)) yield return c;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				foreach (Component c in child.m_GameObject.ComponentsInChildren(type, includeInactive))
					yield return c;
		}

		// --- the Unity 4 shortcut properties ---------------------------------------------------

		public Renderer renderer { get { return Part<Renderer, MeshRenderer>(); } }
		public Collider collider { get { return Part<Collider, Collider>(); } }
		public Rigidbody rigidbody { get { return Part<Rigidbody, Rigidbody>(); } }
		public Animation animation { get { return Part<Animation, Animation>(); } }
		public Camera camera { get { return Part<Camera, Camera>(); } }

		// the component; a blank prefab (placeholder) has every such engine part asked for, empty
		internal T Part<T, TMade>() where T : Component where TMade : T
		{
			T c = GetComponent<T>();
			// Unity 4 gives null when the component is missing; this stub adds one instead, of the
			// concrete type TMade, but only to a placeholder that is not destroyed.
			if (c == null && m_Placeholder && !m_Destroyed) c = AddComponent<TMade>();
			return c;
		}

		// --- messages -------------------------------------------------------------------------

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value);
			// Unity logs an error for a missing receiver; this stub throws instead, and only when
			// the object is active in the hierarchy.
			if (!received && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				throw new InvalidOperationException("SendMessage " + methodName + " has no receiver!");
		}


		// --- scene searches (live, active objects) --------------------------------------------

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') >= 0)
			{
				bool rooted = name.StartsWith("/");
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? null : path.Substring(slash + 1);
				foreach (GameObject go in Engine.LiveObjects())
				{
					if (!go.activeInHierarchy || go.m_Name != first) continue;
					if (rooted && go.m_Transform.m_Parent != null) continue;
					if (rest == null) return go;
					Transform t = go.m_Transform.Find(rest);
					if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.LiveObjects())
				if (go.m_Name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.LiveObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
