/*
 * Runs a bath scene on targetBuilding. Start adds a box collider on the Stage layer under the
 * building model, sets up the bath, and opens a talk after a white color-in. Step records
 * progress: SceneIn, then Talk once the talk opens, then Idle once it closes. In Idle a click
 * fades out, forces TownStateIdle, and fades back in. OnExit undoes the setup and restores the
 * camera.
 */
using UnityEngine;

public class TownStateInTheBath : StateBase<TownManager> {
	/// <summary>
	/// Must be set before Start, which parents the collider under its model.
	/// </summary>
	public Building targetBuilding;
	// シーン入り終わり
	// トークを出し終わってる
	// 何もしていない状態
	// 画面のフェードアウト中
	private enum Step {
		SceneIn,
		Talk,
		Idle,
		FadeOut,
	}
	private Step step;

	private GameObject bathSole;

	public TownStateInTheBath(TownManager b) : base(b) {
	}

	public override int GetID() {
		return 5;
	}

	public override void Start() {
		bathSole = new GameObject("BathSole");
		bathSole.AddComponent<BoxCollider>();
		bathSole.transform.parent = targetBuilding.ModelObject.transform;
		// The collider is a 4x1x4 box placed at this local offset on the Stage layer.
		bathSole.transform.localPosition = new Vector3(1.0F, 0.2F, -1.0F);
		bathSole.transform.localScale = new Vector3(4F, 1F, 4F);
		bathSole.layer = LayerMask.NameToLayer("Stage");
		owner.SetupBath(targetBuilding);
		//トランジションでトーク前の画面を隠す
		Singleton<TransitionManager>.I.ColorIn(
			Color.white, 
			0.0F, 
			1.0F, 
			null,
			() => {
				//	トークを表示する
				Singleton<UIManager>.I.CommonUI.OpenTalk(
					"test", 
					owner.gameObject,
					() => {
						step = Step.Idle;
					}
				);
				step = Step.Talk;
			}
		);
		step = Step.SceneIn;
	}

	public override IState Update() {
		switch (step) {
		case Step.SceneIn:
			// シーンに入っている間
			break;
		case Step.Talk:
			// 会話してる間
			break;
		case Step.Idle:
			// 会話が終わって何もしていない状態
			if (Input.GetMouseButtonDown(0)) {
				// Moving to FadeOut before the transition starts means further clicks are ignored,
				// so only one fade-out begins.
				step = Step.FadeOut;
				Singleton<TransitionManager>.I.ColorOut(
					Color.white, 
					0.0F, 
					1.0F, 
					null,
					() => {
						owner.State.SetState(new TownStateIdle(owner), /*force:*/ true);
						Singleton<TransitionManager>.I.ColorIn(
							Color.white, 
							0.0F, 
							1.0F, 
							null,
							null
						);				
					}
				);
			}
			break;
		case Step.FadeOut:
		default:
			// 表示は終わってるけど画面が暗転してる状態
			break;
		}
		return this;
	}

	public override void OnExit(IState next_state) {
		base.OnExit(next_state);
		owner.CleanupBath();
		Object.Destroy(bathSole);
		// The camera is reset and its move and zoom are re-enabled regardless of which state comes
		// next.
		owner.MainCamera.SetDefault();
		owner.MainCamera.IsEnableMove = true;
		owner.MainCamera.IsEnableZoom = true;
	}
}
