/// <summary>
/// A state of a state machine (StateBase, UIStateBase): its id, enter/exit, the frame's update
/// that names the next state (itself to stay), the first frame's Start and gizmo drawing.
/// </summary>
public interface IState
{
	int GetID();

	void Start();

	IState Update();

	void OnEnter(IState prev_state);

	void OnExit(IState next_state);

	void OnDrawGizmos();
}
