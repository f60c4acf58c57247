/*
 * Runs the stage entry before play. Start saves data, enables the stage event listener and makes
 * every live character fall and idle, then picks an intro. A scenario first stage or a plain stage
 * fades in at once; a non-scenario first stage plays the mission-start logo and map-in camera; a
 * boss map plays a boss appearance camera and logo. Update waits for the camera animation and
 * logo, then fades out to white, and OnCompleteColorOut fades back in. The intro ends in
 * OnCompleteColorIn, which moves to the talk state when a start talk is due and to the playing
 * state otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageManagerStateStageIn : StageManagerStateBase
{
	private CameraAnimePlayer cam_anim;
	private Step step;
	/// <summary>
	/// Set once the boss camera has started, so a later color-out on a boss map goes on to play
	/// instead of repeating the boss scene.
	/// </summary>
	private bool isBossCameraPlayed;
	private List<Character> enemies = new List<Character>();
	/// <summary>
	/// Returned by IsInputEnable; it stays false while a start talk is pending.
	/// </summary>
	private bool isInputEnable;
	private GameObject bossAppearLogRoot;

	private enum Step
	{
		CameraAnime = 0,
		BossApperLogo = 1,
		FadeWait = 2,
	}

	public StageManagerStateStageIn(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return 2;
	}

	public override void OnEnter(IState prev_state)
	{
		// In co-op every valid player is marked as playing in game on entry, before Start runs.
		bool flag = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (flag)
		{
			Singleton<CoopManager>.I.SetValidPlayersStatus(CoopManager.ClientStatus.PLAY_INGAME);
			Singleton<UIManager>.I.CommonUI.CloseCoopStatusDialog();
		}
	}

	public override void Start()
	{
		Singleton<GlobalDataManager>.I.SaveApplicationData();
		Singleton<InGameManager>.I.ResetSpawnCheck();
		owner.UpdateEventTrigger(true);
		owner.StageEventListener.gameObject.SetActive(true);
		foreach (Character chara in Singleton<CharacterManager>.I.GetCharas())
		{
			if (chara == null)
			{
				continue;
			}
			chara.IsGravity = true;
			if (!chara.IsDead())
			{
				chara.Idle();
			}
		}
		if (owner.IsFirstStage)
		{
			if (Singleton<InGameManager>.I.IsScenario)
			{
				// When a talk is due the stick is hidden and the BGM waits until the talk ends;
				// otherwise the stick and BGM start now.
				if (IsStartTalkValid())
				{
					Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
					Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();
					isInputEnable = false;
				}
				else
				{
					Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);
					isInputEnable = true;
					owner.PlayBGM();
				}
				Singleton<TransitionManager>.I.ColorIn(Color.black, 0f, 1f, null, null);
				// Called right after starting the color-in, not as its callback, so the next state
				// is set while Start is still running.
				OnCompleteColorIn();
			}
			else
			{
				Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.MissionStart);
				// White color-in whose callback only plays the start voice; the camera animation
				// drives the step.
				Singleton<TransitionManager>.I.ColorIn(Color.white, 0f, 1f, null, OnCompleteFirstStageColorIn);
				cam_anim = Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>();
				GameObject gameObject = (GameObject)Object.Instantiate(Resources.Load("CameraAnime/anim_cam_mapin"));
				if (gameObject != null)
				{
					gameObject.transform.parent = Singleton<CharacterManager>.I.myChara.myTransform;
					cam_anim.IsAutoDestroy = false;
					cam_anim.Play(gameObject);
					step = Step.CameraAnime;
				}
				else
				{
					step = Step.FadeWait;
				}
				owner.PlayBGM();
			}
		}
		else if (Singleton<StageManager>.I.Map.IsBoss)
		{
			PlayBossEnterScene();
			owner.PlayBGM();
		}
		else
		{
			if (IsStartTalkValid())
			{
				Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
				Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();
				isInputEnable = false;
			}
			else
			{
				Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);
				isInputEnable = true;
				owner.PlayBGM();
			}
			Singleton<TransitionManager>.I.CrossFadeIn(0f, 0.5f, null, null);
			OnCompleteColorIn();
		}
	}

	private void OnCompleteFirstStageColorIn()
	{
		Singleton<CharacterManager>.I.myChara.PlayVoice(SoundManager.VoiceType.Start);
	}

	private void PlayBossEnterScene()
	{
		Singleton<UIManager>.I.UIHpBars.SetActive(false);
		Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);
		Singleton<TransitionManager>.I.ColorIn(Color.black, 0f, 1f, null, null);
		enemies = Singleton<CharacterManager>.I.GetEnemies();
		// With two or more enemies, bosses sort first and higher HP sorts first within each group,
		// so enemies[0] is the one the camera follows.
		if (enemies.Count > 0 && enemies.Count > 1)
		{
			enemies.Sort(delegate(Character a, Character b)
			{
				if (a.stageEnemyData.data.IsBoss() && !b.stageEnemyData.data.IsBoss())
				{
					return -1;
				}
				if (!a.stageEnemyData.data.IsBoss() && b.stageEnemyData.data.IsBoss())
				{
					return 1;
				}
				if (a.Hp > b.Hp)
				{
					return -1;
				}
				return (a.Hp < b.Hp) ? 1 : 0;
			});
		}
		if (enemies.Count > 0)
		{
			cam_anim = Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>();
			Monster monster = enemies[0] as Monster;
			GameObject gameObject = null;
			if (monster != null)
			{
				switch (monster.sizeType)
				{
				case Monster.SizeType.Small:
					gameObject = (GameObject)Object.Instantiate(Resources.Load("CameraAnime/mns_00000000_appear_cam"));
					break;
				case Monster.SizeType.Middle:
					gameObject = (GameObject)Object.Instantiate(Resources.Load("CameraAnime/mns_10000000_appear_cam"));
					break;
				case Monster.SizeType.Large:
				{
					int monsterType = monster.MonsterType;
					// Large monsters use a per-type camera: MonsterType 12 loads
					// "CameraAnime/mns_20000120_appear_cam".
					gameObject = (GameObject)Object.Instantiate(Resources.Load("CameraAnime/mns_200" + monsterType.ToString("0000") + "0_appear_cam"));
					break;
				}
				}
			}
			else
			{
				// An enemy that is not a Monster falls back to the map-in camera.
				gameObject = (GameObject)Object.Instantiate(Resources.Load("CameraAnime/anim_cam_mapin"));
			}
			cam_anim.IsAutoDestroy = false;
			if (gameObject != null)
			{
				gameObject.transform.parent = enemies[0].myTransform;
				cam_anim.Play(gameObject);
				step = Step.CameraAnime;
				isBossCameraPlayed = true;
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Bossbattle, isLoop: false);
				return;
			}
		}
		// With no enemies or no camera object, input is enabled and a fade-in calls
		// OnCompleteColorIn when done, while Update idles in FadeWait.
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);
		isInputEnable = true;
		Singleton<TransitionManager>.I.FadeIn(0f, 2f, null, OnCompleteColorIn);
		step = Step.FadeWait;
	}

	public override IState Update()
	{
		switch (step)
		{
		case Step.CameraAnime:
			// Advances when the animation has stopped, or on a tap while it plays.
			if (cam_anim != null && (!cam_anim.IsPlaying() || (cam_anim.IsPlaying() && Input.GetMouseButtonDown(0))))
			{
				if (Singleton<StageManager>.I.Map.IsBoss && isBossCameraPlayed)
				{
					Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.BossApper);
					bossAppearLogRoot = new GameObject("BossAppearLogRoot");
					bossAppearLogRoot.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
					// Each enemy gets an appearance log, indexed in sort order, under a root
					// placed 300 below the logo root's centre.
					bossAppearLogRoot.transform.localPosition = new Vector3(0f, -300f, 0f);
					bossAppearLogRoot.transform.localScale = Vector3.one;
					int num = 0;
					foreach (Character enemy in enemies)
					{
						Singleton<InGameManager>.I.AddBossAppearLog(bossAppearLogRoot.transform, num, enemy, 0.5f);
						num++;
					}
					step = Step.BossApperLogo;
				}
				else
				{
					step = Step.FadeWait;
					Singleton<TransitionManager>.I.ColorOut(Color.white, 0f, 0.5f, null, OnCompleteColorOut);
				}
			}
			break;
		case Step.BossApperLogo:
			if (!Singleton<InGameManager>.I.IsPlayingLogo())
			{
				step = Step.FadeWait;
				Singleton<TransitionManager>.I.ColorOut(Color.white, 0f, 0.5f, null, OnCompleteColorOut);
			}
			break;
		// Idles while a transition callback finishes the state.
		case Step.FadeWait:
			break;
		}
		return this;
	}

	private void OnCompleteColorOut()
	{
		// Calls ReturnBackCameraTransform before destroying the player, and clears the field so
		// OnExit does not destroy it again.
		if (cam_anim != null)
		{
			cam_anim.ReturnBackCameraTransform();
			Object.Destroy(cam_anim);
			cam_anim = null;
		}
		Singleton<InGameManager>.I.CleanupLogo();
		// A first stage on a boss map arrives here after the map-in camera, before the boss scene
		// has played, so it plays now and this state stays active.
		if (Singleton<StageManager>.I.Map.IsBoss && !isBossCameraPlayed)
		{
			PlayBossEnterScene();
			return;
		}
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);
		Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();
		// Clears any stick direction left over from before the intro.
		Singleton<InGameManager>.I.virtualStick.StickDirection = Vector2.zero;
		Singleton<TransitionManager>.I.ColorIn(Color.white, 0f, 1f, null, null);
		OnCompleteColorIn();
	}

	private bool IsStartTalkValid()
	{
		// A start talk is due when the stage has talk text, the quest is not yet cleared and the
		// talk has not been called for this stage.
		return !string.IsNullOrEmpty(owner.CurrentStage.data.sTalk) && !Singleton<GlobalDataManager>.I.m_CurrentQuest.IsCleared && !owner.CurrentStage.isStartTalkCalled;
	}

	private void OnCompleteColorIn()
	{
		// HP bars are shown except in scenario play on a non-boss map.
		owner.IsFirstStage = false;
		if (!Singleton<InGameManager>.I.IsScenario || Singleton<StageManager>.I.Map.IsBoss)
		{
			Singleton<UIManager>.I.UIHpBars.SetActive(true);
		}
		Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(true);
		if (!IsStartTalkValid())
		{
			isInputEnable = true;
			// Playing is set without co-op sync, while the talk state below uses the default sync.
			owner.StateContext.SetState(new StageManagerStatePlaying(owner), false);
			return;
		}
		StageManagerStateTalking stageManagerStateTalking = new StageManagerStateTalking(owner);
		stageManagerStateTalking.talkName = owner.CurrentStage.data.sTalk;
		stageManagerStateTalking.OnTalkComplete = delegate
		{
			// The BGM was held back in Start while a talk was due.
			owner.PlayBGM();
			owner.StateContext.SetState(new StageManagerStatePlaying(owner), false);
		};
		// Marked before switching, so any later check of IsStartTalkValid for this stage returns
		// false.
		owner.CurrentStage.isStartTalkCalled = true;
		owner.StateContext.SetState(stageManagerStateTalking);
	}

	public override void OnExit(IState next_scene)
	{
		// Releases the camera player and the boss log root if the state leaves while they still
		// exist.
		if (cam_anim != null)
		{
			Object.Destroy(cam_anim);
			cam_anim = null;
		}
		if (bossAppearLogRoot != null)
		{
			Object.Destroy(bossAppearLogRoot);
			bossAppearLogRoot = null;
		}
	}

	public override bool IsInputEnable()
	{
		return isInputEnable;
	}
}
