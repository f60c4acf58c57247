/// <summary>
/// Entering idle shows the UI with 1F in MyHome mode, and also finishes a pending evolution there.
/// Any other mode gets 0F. Update and exit do nothing.
/// </summary>
public class TownStateIdle : StateBase<TownManager> {
	public TownStateIdle(TownManager b) : base(b) {
	}

	public override int GetID() {
		return 1;
	}

	public override void Start() {
		if (TownManager.PlayingMode.MyHome == owner.NowPlayingMode) {
			owner.ScreenInUI(1F);
            if (Singleton<TownManager>.I.IsEvolu)
            {
                Singleton<TownManager>.I.StartCharaEvoluEnd();
            }
		} else {
			owner.ScreenInUI(0F);
		}
	}

	public override IState Update() {
		return this;
	}

	public override void OnExit(IState next_state) {
	}
}
