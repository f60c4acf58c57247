/*
 * Runs an AI asset (AISystem.AIController) for the GameObject it sits on. SetAIController makes
 * the owner's own copy (controller) of originalController and wakes its nodes. Each frame while
 * enabled: timers count down (to zero) and time counters count up; the first frame enters the
 * first state; later frames update the current state's unfinished actions, then take the first of
 * its transitions whose conditions all hold (a transition without conditions holds once every
 * action of the state has finished). At most one transition is taken a frame. Entering a state
 * starts its actions (OnEnter) and then enters its transitions' conditions.
 * InvokeDamage fires the OnDamage triggers that match the hit; InvokeVariableSet tells the current
 * state that a parameter was set from outside. Both do nothing while the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using AISystem;

public class AIRuntimeController : MonoBehaviour
{
	public AIController originalController;

	public AIController controller { get; private set; }

	public State CurrentState { get; private set; }

	public Dictionary<string, float> timers = new Dictionary<string, float>();
	public Dictionary<string, float> randomValues = new Dictionary<string, float>();
	public Dictionary<string, float> timeCounters = new Dictionary<string, float>();

	/// <summary>
	/// Makes the runtime copy of originalController (none when it is null); the first state is
	/// entered on the next update.
	/// </summary>
	public void SetAIController()
	{
		CurrentState = null;
		controller = originalController != null ? originalController.Clone() : null;
		if (controller == null)
		{
			return;
		}

		List<BaseNode> nodes = controller.GetNodes();
		foreach (var node in nodes)
		{
			node.owner = this;
		}
		foreach (var node in nodes)
		{
			node.OnAwake();
		}
	}

	public NamedParameter GetParameter(string name)
	{
		return controller != null ? controller.GetParameter(name) : null;
	}

	/// <summary>
	/// The BaseAttribute component of the GameObject that carries that name, or null.
	/// </summary>
	public BaseAttribute GetAttribute(string name)
	{
		foreach (var attribute in GetComponents<BaseAttribute>())
		{
			if (attribute.attributeName == name)
			{
				return attribute;
			}
		}
		return null;
	}

	/// <summary>
	/// Each OnDamage trigger whose flags match the hit is entered in list order; the first one with
	/// a transition that holds moves the controller to that transition's state.
	/// </summary>
	public void InvokeDamage(DamageData damage)
	{
		if (controller == null || !enabled)
		{
			return;
		}

		foreach (var trigger in controller.Triggers)
		{
			var onDamage = trigger as AISystem.States.OnDamage;
			if (onDamage == null || !onDamage.CompareDamage(damage))
			{
				continue;
			}

			onDamage.OnEnter();
			Transition transition = FindTransition(onDamage.transitions, true);
			if (transition != null)
			{
				EnterState(transition.to);
				return;
			}
		}
	}

	/// <summary>
	/// After a parameter was set from outside: the current state's conditions are entered again (so
	/// that those which read parameters on entering see the new value) and its transitions are
	/// tried at once.
	/// </summary>
	public void InvokeVariableSet()
	{
		if (controller == null || !enabled || CurrentState == null)
		{
			return;
		}

		foreach (var transition in CurrentState.transitions)
		{
			transition.DoEnter();
		}
		Transition next = FindTransition(CurrentState.transitions, IsFinished(CurrentState));
		if (next != null)
		{
			EnterState(next.to);
		}
	}

	void Update()
	{
		if (controller == null)
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		foreach (var key in new List<string>(timers.Keys))
		{
			timers[key] = Mathf.Max(0f, timers[key] - deltaTime);
		}
		foreach (var key in new List<string>(timeCounters.Keys))
		{
			timeCounters[key] += deltaTime;
		}

		if (CurrentState == null)
		{
			if (controller.States.Count > 0)
			{
				EnterState(controller.States[0]);
			}
			return;
		}

		State state = CurrentState;
		foreach (var action in state.actions)
		{
			if (!action.IsFinished)
			{
				action.OnUpdate();
			}
		}
		if (CurrentState != state)
		{
			return;
		}

		Transition transition = FindTransition(state.transitions, IsFinished(state));
		if (transition != null)
		{
			EnterState(transition.to);
		}
	}

	void EnterState(State state)
	{
		CurrentState = state;
		foreach (var action in state.actions)
		{
			action.Begin();
		}
		foreach (var transition in state.transitions)
		{
			transition.DoEnter();
		}
	}

	static bool IsFinished(State state)
	{
		foreach (var action in state.actions)
		{
			if (!action.IsFinished)
			{
				return false;
			}
		}
		return true;
	}

	static Transition FindTransition(List<Transition> transitions, bool actionsFinished)
	{
		foreach (var transition in transitions)
		{
			if (transition.conditions.Count == 0 ? actionsFinished : transition.Validate())
			{
				return transition;
			}
		}
		return null;
	}
}
