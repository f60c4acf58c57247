/*
 * Holds one current IState and drives its lifecycle. SetState swaps the state, calls OnExit on the
 * old state and OnEnter on the new, and flags the change, so the next Update runs Start before
 * Update. In co-op, a state that a subclass marks for sync is also broadcast as a packet.
 */
using UnityEngine;

public class StateContext<T> : IStateContext where T : MonoBehaviour
{
	private bool isChanged;

	public IState CurrentState { get; set; }

	public virtual void SetState(IState state, bool isRequiredSync = true)
	{
		// CurrentState is replaced before OnExit runs, so the old state's OnExit already sees the
		// new one as current.
		IState currentState = CurrentState;
		CurrentState = state;
		if (currentState != null)
		{
			currentState.OnExit(CurrentState);
		}
		if (CurrentState != null)
		{
			CurrentState.OnEnter(currentState);
		}
		isChanged = true;
		if (state == null)
		{
			return;
		}
		bool flag = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (flag && isSyncState(state) && isRequiredSync)
		{
			Coop_Model_StatePacket coop_Model_StatePacket = Coop_Model_StatePacket.ToPacket(state);
			if (coop_Model_StatePacket == null)
			{
				Debug.Log(string.Format("Convertion from operation `{0}' to packet is not defined!", state.GetType()));
			}
			else
			{
				Singleton<CoopManager>.I.SendInGameStatePacketBroadcast(coop_Model_StatePacket, coop_Model_StatePacket.GetType(), false);
			}
		}
	}

	public virtual void Update()
	{
		if (CurrentState != null)
		{
			// A Start that sets another state leaves isChanged true, so the loop runs the new
			// state's Start too; it stops once a Start keeps the current state.
			while (isChanged)
			{
				IState currentState = CurrentState;
				CurrentState.Start();
				if (currentState == CurrentState)
				{
					isChanged = false;
				}
			}
			IState iState = CurrentState.Update();
			// A state returned from Update is applied only if nothing changed the state during
			// Update.
			if (!isChanged && iState != CurrentState)
			{
				SetState(iState);
			}
		}
	}

	public virtual void OnDestroy()
	{
		if (CurrentState != null)
		{
			CurrentState.OnExit(null);
			CurrentState = null;
		}
	}

	public virtual void OnDrawGizmos()
	{
		if (CurrentState != null)
		{
			CurrentState.OnDrawGizmos();
		}
	}

	protected virtual bool isSyncState(IState state)
	{
		return false;
	}
}
