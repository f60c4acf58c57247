/// <summary>
/// Base for building states that adds selection hooks, which do nothing unless a subclass overrides
/// them.
/// </summary>
public class BuildingStateBase : StateBase<Building> {

	public BuildingStateBase(Building b) : base(b) {
	}

	public virtual void OnSelect() {
	}

	public virtual void OnUnselect() {
	}
}
