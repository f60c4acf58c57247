/// <summary>
/// Broadcasts only states with ID 3 or 4 in co-op.
/// </summary>
public class SwitchStateContext : StateContext<SwitchBase>
{
	protected override bool isSyncState(IState state)
	{
		switch (state.GetID())
		{
		case 3:
		case 4:
			return true;
		default:
			return false;
		}
	}
}
