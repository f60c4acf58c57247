/// <summary>
/// Town state with ID 2 whose start does nothing and whose update keeps it current.
/// </summary>
public class TownStateWalking : StateBase<TownManager> {
	public TownStateWalking(TownManager b) : base(b) {
	}

	public override int GetID() {
		return 2;
	}

	public override void Start() {
	}

	public override IState Update() {
		return this;
	}
}
