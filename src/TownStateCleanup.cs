/// <summary>
/// Saves when leaving for Odekake, then fades out over one second. After the fade it cleans up the
/// town and switches to the out-game area scene or the Odekake or MyHome mode according to
/// nextScene. Any other value does nothing, and Update stays in this state.
/// </summary>
public class TownStateCleanup : StateBase<TownManager> {

	public TownStateCleanup(TownManager b) : base(b) {
	}

	public override int GetID() {
		return 4;
	}

	public override void Start() {
		if (TownManager.NextScene.Odekake == owner.nextScene) {
			owner.Save();
		}
		Singleton<TransitionManager>.I.FadeOut(0F, 1F, null, () => {
			owner.Cleanup();

			switch (owner.nextScene) {
			case TownManager.NextScene.OutGame:
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				Singleton<TransitionManager>.I.FadeIn(0F, 1F, null, null);
				break;
			case TownManager.NextScene.Odekake:
				owner.SetMode(TownManager.PlayingMode.Odekake);
				break;
			case TownManager.NextScene.ResetSaveData:
				owner.SetMode(TownManager.PlayingMode.MyHome);
				break;
			default:
				break;
			}
		});
	}

	public override IState Update() {
		return this;
	}
}
