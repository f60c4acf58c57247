/// <summary>
/// Holds the current state of a state machine (StateContext) and switches it.
/// </summary>
public interface IStateContext
{
	IState CurrentState { get; set; }

	/// <summary>
	/// Exits the current state and enters the new one; isRequiredSync sends the change to the
	/// other coop members where the context syncs it.
	/// </summary>
	void SetState(IState state, bool isRequiredSync = true);

	void Update();

	void OnDestroy();

	void OnDrawGizmos();
}
