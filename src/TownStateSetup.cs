/*
 * Prepares the town on entry. Start sets the global background color, plays the town music, and
 * loads the lightmap. Update then steps through Setup, FadeIn and Next. In MyHome mode with no
 * evolution pending, Setup places the camera at a distant start pose and tweens it to the camera's
 * own end pose while the screen fades in. A held mouse button skips the tween. Next restores
 * normal camera control and returns TownStateIdle. In any other case Setup fades in and forces
 * TownStateIdle straight away.
 */
using System;
using UnityEngine;

public class TownStateSetup : StateBase<TownManager> {
	private enum Step {
		Setup,
		FadeIn,
		Next,
		Max,
	}

	private Step step;
	private Polar endPolar = new Polar();
	private Polar startPolar = new Polar();

	public TownStateSetup(TownManager b) : base(b) {}

	public override int GetID() {
		return 0;
	}

	public override void Start() {
		// Ambient設定
		Shader.SetGlobalColor(
			"_BackGroundMulColor", 
			new Color(1F, 1F, 1F)
		);
		//	音楽再生
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Town, /*useCross:*/ true, /*onComplete:*/ null);

		//	ライトマップ設定
		Singleton<GraphicsManager>.I.SetupLightMapTexture(
			(Texture2D) Singleton<ResourceManager>.I.Load("Town/Textures/LightmapFar.exr"),	//	現状全部一緒
			null
		);
	}

	public override IState Update() {
		switch (step) {
		case Step.Setup:
			// Both conditions are needed for the intro camera flight. Other modes, or a pending
			// evolution, skip straight to idle.
			if ((int)owner.NowPlayingMode == (int) TownManager.PlayingMode.MyHome && 
					Singleton<TownManager>.I.IsEvolu == false) {
				// 初回起動時は最初にズームアップするカメラの移動
				owner.MainCamera.IsPolarDirect = true;
				owner.MainCamera.lookPosition = owner.MainCamera.lookPositionEnd = owner.MainCamera.DragEndPos = Vector3.zero;
				owner.MainCamera.Apply();
				// 最終的に到達する位置を取得しておく
				endPolar = (Polar) owner.MainCamera.endPolar.Clone();
				float time = 3F;            //cameraの移動速度を決める為のを変数
				iTween.EaseType easeEype = iTween.EaseType.easeInOutQuad;
				//出現カメラ演出
				if(owner.IsFirstTown){
					startPolar.d = endPolar.d * 15F;
					startPolar.v = 70F;
					startPolar.h = endPolar.h + 45F;
					owner.IsFirstTown = false;
				}else{//かめや　びじゅつかんから帰ってきた
					startPolar.d = endPolar.d * 5F;
					startPolar.v = 70F;
					startPolar.h = endPolar.h;
					time = 1.5f;
					easeEype = iTween.EaseType.easeOutQuad;
				}
				owner.MainCamera.endPolar = (Polar) startPolar.Clone();
				owner.MainCamera.Apply();

				// 画面を明るくしていく
				Singleton<TransitionManager>.I.ColorIn(
					Color.white, 
					0F, 
					1F, 
					null,
					OnCompleteFadeIn
				);

				// カメラを移動させていく
				step = Step.FadeIn;
				// The tween name must match the StopByName call in the FadeIn step, or a touch
				// will not stop the flight.
				iTween.ValueTo(
					owner.gameObject,
					iTween.Hash(
						"name", "ValueToPolar",
						"from", 0.0F,
						"to", 1.0F,
						"time", time,
						"easetype", easeEype, 
						"onupdate", (Action<float>)((rate) => {
							owner.MainCamera.endPolar = Polar.Lerp(startPolar, endPolar, rate);
							owner.MainCamera.Apply();
						}), 
						"oncomplete", (Action)(()=>{
							step = Step.Next;
						})
					)
				);
			} else {
				owner.MainCamera.lookPosition = owner.MainCamera.lookPositionEnd = owner.MainCamera.DragEndPos = Vector3.zero;

				// 画面がもとから明るいならではアニメーションをしなくても良い
				Singleton<TransitionManager>.I.ColorIn(
					Color.white, 
					0F, 
					1F, 
					null,
					null
				);

				owner.State.SetState(new TownStateIdle(owner), /*force:*/ true);
			}
			break;
		case Step.FadeIn:
			// とりあえずタッチしたら演出を飛ばす
			if (Input.GetMouseButton(0)) {
				iTween.StopByName(owner.gameObject, "ValueToPolar");
				step = Step.Next;
			}
			break;
		case Step.Next:
			// Direct polar mode is turned off and endPolar is set to the final pose whether the
			// tween finished or was skipped.
			owner.MainCamera.IsPolarDirect = false;
			owner.MainCamera.endPolar = (Polar) endPolar.Clone();
			return new TownStateIdle(owner);
		}

		return this;
	}

	private void OnCompleteFadeIn() {
	}
}
