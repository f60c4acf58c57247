/*
 * Drives the stage-clear sequence as a step machine. Start tears down combat by removing
 * controllers, status components, enemies and the pause UI, then collects drops and picks a first
 * step: a simple clear fades straight out, co-op waits through an appeal countdown, and solo goes
 * to In. Update then moves through Appeal, In, WinMotion and CompleteLogo on the shared timer.
 * Each ending fades out to OnCompleteFadeOut, which clears the characters and hands over to the
 * result state, and OnExit frees the camera player and logo.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageManagerStateStageClear : StageManagerStateBase
{
	public const float APPEAL_TIME_LENGTH = 10f;
	private Step step;
	private float timer;
	private CameraAnimePlayer cameraAnimePlayer;
	/// <summary>
	/// Starts true so a solo clear never waits on a disconnect; co-op sets it false in Start, and
	/// the StopMatch callback sets it back.
	/// </summary>
	private bool isCoopDisconnectComplete = true;
	/// <summary>
	/// Set from outside; when true it ends the WinMotion step before the timer reaches 4.
	/// </summary>
	public bool IsEndWinMotion { get; set; }
	public bool IsSimple { get; set; }

	private enum Step
	{
		Prepare = 0,
		Appeal = 1,
		In = 2,
		WinMotion = 3,
		CompleteLogo = 4,
		FadeOut = 5,
		Max = 6,
	}

	public StageManagerStateStageClear(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return 7;
	}

	public override void Start()
	{
		Singleton<GlobalDataManager>.I.SaveAndClearInGameKey();
		// In co-op the stick and in-game UI stay active during the appeal; solo hides them and
		// drops the friends' controllers at once.
		bool flag = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(flag);
		Singleton<SoundManager>.I.StopBGM();
		foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
		{
			if (!flag && friend.controller != null)
			{
				Object.Destroy(friend.controller);
				friend.controller = null;
			}
			CharacterStatus[] components = friend.GetComponents<CharacterStatus>();
			foreach (CharacterStatus obj in components)
			{
				Object.Destroy(obj);
			}
			if (!friend.IsDead())
			{
				friend.Idle();
			}
		}
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies();
		if (enemies != null)
		{
			foreach (Character item in enemies)
			{
				Object.Destroy(item.gameObject);
			}
		}
		Singleton<InGameManager>.I.InGameUI.pauseButton.SetActive(false);
		Singleton<InGameManager>.I.InGameUI.rightTopAnchor.gameObject.SetActive(false);
		Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(flag);
		if (IsSimple)
		{
			if (Singleton<CharacterManager>.I.helper != null)
			{
				Singleton<CharacterManager>.I.helper.gameObject.SetActive(false);
			}
			// A simple clear skips the jingle, logo and win motion. The fade callback goes
			// straight to the result state, and the FadeOut step does nothing in Update meanwhile.
			Singleton<TransitionManager>.I.FadeOut(0f, 1f, null, OnCompleteFadeOut);
			step = Step.FadeOut;
		}
		else
		{
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Victory, isLoop: false);
			Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Victory);
			if (flag)
			{
				Singleton<CoopManager>.I.CloseCoopDialogs();
				Singleton<CoopManager>.I.ShowAppealTimeMessage();
				Singleton<CoopManager>.I.GetLocalClientInfo().status = CoopManager.ClientStatus.CLEAR;
				// In will not advance until the match has stopped and the StopMatch callback has
				// run.
				isCoopDisconnectComplete = false;
				step = Step.Appeal;
				Singleton<SoundManager>.I.Play(SoundManager.BGM.Song);
			}
			else
			{
				step = Step.In;
			}
		}
		IsEndWinMotion = false;
		// Drops still lying in the stage are granted before the list is cleared; the fail state
		// destroys them instead.
		foreach (DropItem dropItem in owner.dropItems)
		{
			dropItem.ItemGet();
		}
		owner.dropItems.Clear();
		timer = 0f;
	}

	public override IState Update()
	{
		switch (step)
		{
		case Step.Appeal:
		{
			// Counts the timer up to 10 and draws the remaining time each frame. Past 10 it stops
			// the match and moves to In while the disconnect finishes.
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			Singleton<InGameManager>.I.DrawRemainingTime(timer, 10f);
			if (10f < timer)
			{
				Singleton<SoundManager>.I.StopBGM();
				step = Step.In;
				Singleton<CoopManager>.I.StopMatch(delegate
				{
					Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(false);
					Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);
					foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
					{
						if (friend.controller != null)
						{
							Object.Destroy(friend.controller);
							friend.controller = null;
						}
						if (!friend.IsDead())
						{
							friend.Idle();
						}
					}
					isCoopDisconnectComplete = true;
				});
			}
			break;
		}
		case Step.In:
			if (!Singleton<InGameManager>.I.IsPlayingLogo() && isCoopDisconnectComplete)
			{
				timer = 0f;
				step = Step.WinMotion;
				// Casts 16 rays from half a unit above the player, alternating sides. With j the
				// yaw offsets are 0, 0, 45, -45, 90, -90 and so on, up to 315 and -315. The
				// farthest hit within 100 wins, and a ray that hits nothing takes its angle at
				// once and ends the search.
				int num = 16;
				float num2 = 360f / (float)num;
				float result = 0f;
				float num3 = 0f;
				float num4 = 0f;
				for (int j = 0; j < num; j++)
				{
					num3 = num2 * 2f * (float)(j / 2) * (float)((j % 2 == 0) ? 1 : (-1));
					Vector3 vector = Singleton<CharacterManager>.I.myChara.transform.position + Vector3.up * 0.5f;
					Vector3 direction = Quaternion.Euler(0f, num3, 0f) * (Singleton<CharacterManager>.I.myChara.transform.rotation * Vector3.forward);
					Ray ray = new Ray(vector, direction);
					RaycastHit hitInfo = default(RaycastHit);
					int num5 = 1 << LayerMask.NameToLayer("Stage");
					num5 |= 1 << LayerMask.NameToLayer("StageObject");
					num5 |= 1 << LayerMask.NameToLayer("BreakableStageObject");
					float num6 = 100f;
					if (Physics.Raycast(ray, out hitInfo, num6, num5))
					{
						if (result < hitInfo.distance)
						{
							result = hitInfo.distance;
							num4 = num3;
						}
					}
					else
					{
						result = num6;
						num4 = num3;
						break;
					}
				}
				Transform transform = Singleton<CharacterManager>.I.myChara.transform;
				float x = 0f;
				Quaternion rotation = Singleton<CharacterManager>.I.myChara.transform.rotation;
				Vector3 eulerAngles = rotation.eulerAngles;
				// Turns the player by the chosen offset and stores the same rotation as
				// TargetRotate as well.
				Quaternion targetRotation = (Singleton<CharacterManager>.I.myChara.TargetRotate = Quaternion.Euler(x, eulerAngles.y + num4, 0f));
				transform.rotation = targetRotation;
				// A dead player with 0 HP is raised to 1 HP and set idle before the win motion
				// plays.
				if (Singleton<CharacterManager>.I.myChara.IsDead() && Singleton<CharacterManager>.I.myChara.Hp == 0)
				{
					Singleton<CharacterManager>.I.myChara.Hp = 1;
					Singleton<CharacterManager>.I.myChara.Idle();
				}
				Singleton<CharacterManager>.I.myChara.PlayMotionWin();
				if (Singleton<CharacterManager>.I.helper != null)
				{
					Singleton<CharacterManager>.I.helper.gameObject.SetActive(false);
				}
				// For weapon type 3 this loads "CameraAnime/anm_00030001_cam". With no such
				// resource the win plays without a camera animation.
				string text = "CameraAnime/anm_" + ((int)Singleton<CharacterManager>.I.myChara.EquipWeapon.type).ToString("0000") + "0001_cam";
				Object @object = Resources.Load(text);
				if (@object != null)
				{
					cameraAnimePlayer = Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>();
					GameObject gameObject = (GameObject)Object.Instantiate(@object);
					gameObject.transform.parent = Singleton<CharacterManager>.I.myChara.myTransform;
					// Kept alive after it finishes playing; OnExit destroys it.
					cameraAnimePlayer.IsAutoDestroy = false;
					cameraAnimePlayer.Play(gameObject);
				}
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missioncomplete, isLoop: false);
				// Drops still under the stage object are hidden for the win scene.
				DropItem[] componentsInChildren = Singleton<StageManager>.I.gameObject.GetComponentsInChildren<DropItem>();
				foreach (DropItem dropItem in componentsInChildren)
				{
					dropItem.gameObject.SetActive(false);
				}
				Singleton<InGameManager>.I.CleanupLogo();
			}
			break;
		case Step.WinMotion:
			// The timer was reset to 0 on entering WinMotion and keeps counting through
			// CompleteLogo, so the later check against 7 is measured from that same reset. A tap
			// before the 4 mark skips straight to the fade.
			if (timer > 4f || IsEndWinMotion)
			{
				Singleton<CharacterManager>.I.myChara.PlayVoice(SoundManager.VoiceType.Win);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.MissionComplete);
				step = Step.CompleteLogo;
			}
			else if (Input.GetMouseButtonDown(0))
			{
				EndFade();
			}
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			break;
		case Step.CompleteLogo:
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			// Leaves once the timer passes 7 and the logo has finished, or on any tap.
			if ((timer > 7f && !Singleton<InGameManager>.I.IsPlayingLogo()) || Input.GetMouseButtonDown(0))
			{
				Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, isLoop: true);
				EndFade();
			}
			break;
		case Step.Prepare:
		case Step.FadeOut:
			break;
		}
		return this;
	}

	/// <summary>
	/// Shared exit from WinMotion and CompleteLogo. Setting FadeOut first makes Update idle, so no
	/// step can start the fade twice; the in-game UI is hidden if it is found.
	/// </summary>
	private void EndFade()
	{
		step = Step.FadeOut;
		UI_InGame componentInChildren = Singleton<UIManager>.I.gameObject.GetComponentInChildren<UI_InGame>();
		if (componentInChildren != null)
		{
			componentInChildren.gameObject.SetActive(false);
		}
		Singleton<TransitionManager>.I.FadeOut(0f, 1f, null, OnCompleteFadeOut);
	}

	/// <summary>
	/// Fade callback for both the simple path and EndFade: it removes every character, then hands
	/// over to StageManagerStateResult.
	/// </summary>
	public void OnCompleteFadeOut()
	{
		Singleton<CharacterManager>.I.CleanupAllCharacter();
		owner.StateContext.SetState(new StageManagerStateResult(owner));
	}

	public override void OnExit(IState next)
	{
		if (cameraAnimePlayer != null)
		{
			Object.Destroy(cameraAnimePlayer);
		}
		Singleton<InGameManager>.I.CleanupLogo();
		Singleton<StageManager>.I.Cleanup();
	}

	/// <summary>
	/// Input stays on only in co-op, where the stick is shown during the appeal.
	/// </summary>
	public override bool IsInputEnable()
	{
		bool result = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		return result;
	}
}
