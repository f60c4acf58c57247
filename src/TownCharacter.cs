/*
 * Turns a Player into a town citizen: on start it spawns a citizen icon and a value popup under
 * the UI FieldPanel, adds a capsule collider and shows the icon only in MyHome mode with a card.
 * Motions come from the card's motion type, and units with a TownCitizenController walk where they
 * would run. Selecting a citizen in MyHome mode opens a released talk event, awakes an event, or
 * greets. The first greeting animates the love gain through the icon and popup and sends a greet
 * request. The spawned UI objects are destroyed along with the character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TownCharacter : Player {

    /// <summary>
    /// Icon panel depth used during the love-up animation; the normal depth is restored afterwards.
    /// </summary>
    private const int actingDepth = 19;
	public int Index;
    /// <summary>
    /// The icon panel's normal depth, after the Index offset.
    /// </summary>
    private int depth;

	public CardModel.Param Card { get; set; }
	/// <summary>
	/// 0 means the next greeting still triggers the love-up animation and greet request; Greet and
	/// OnSelectPlayer set it to 1.
	/// </summary>
	public int GreetFlag { get; set; }
	public bool IsPlayLoveup { get; set; }

	private GameObject citizenObject;								// 街民ビヘイビア.
	private UI_CitizenIcon citizenIcon;								// アイコン.
	private GameObject townAddValueObject;
	protected UI_TownAddValue townAddValue;

	protected override void Start()
	{
		// このキャラクターの攻撃用確保コライダーをアクティブ解除.
		Transform childAttackHit = this.myTransform.FindChild("HitForOtherChara");
		// The child may be absent, so it is disabled only when found.
		if (null != childAttackHit)
		{
			childAttackHit.gameObject.SetActive(false);
		}

		// 親子付されてしまうとコライダー排他判定がずれまくるため、クライダーを持つ街民はUIに親子付しない.
		// 位置調整コンポーネントを用意.
		this.citizenObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_CitizenIcon")) as GameObject;
		this.citizenObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
		this.citizenObject.transform.localScale = Vector3.one;
		this.citizenIcon = this.citizenObject.GetComponent<UI_CitizenIcon>();

		this.townAddValueObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownAddValue")) as GameObject;
		this.townAddValueObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
		this.townAddValueObject.transform.localPosition = Vector3.zero;
		this.townAddValueObject.transform.localScale = Vector3.one;
		this.townAddValueObject.transform.localRotation = Quaternion.identity;
		this.townAddValue = this.townAddValueObject.GetComponent<UI_TownAddValue>();
		// Kept hidden until LoveUpActing shows a gain.
		this.townAddValueObject.SetActive(false);

		// コライダーを追加.
		CapsuleCollider col = gameObject.AddComponent<CapsuleCollider>();
		// Capsule raised 0.5 with radius 0.7 so the citizen can be hit.
		col.center = new Vector3(0, 0.5f, 0);
		col.radius = 0.7f;

		// Depthの調整.
		UIPanel panel = this.citizenObject.GetComponent<UIPanel>();
		// Offsets by Index so each citizen's icon gets its own depth; a prefab depth of 5 with
		// Index 3 gives 8.
		panel.depth = panel.depth + Index;
        this.depth = panel.depth;

		// The icon is shown only when a card is set and the town is in MyHome mode.
		if((this.Card == null) || (Singleton<TownManager>.I.NowPlayingMode != TownManager.PlayingMode.MyHome))
		{
			this.citizenObject.SetActive(false);
		}
		else
		{
			this.citizenObject.SetActive(true);
			this.citizenIcon.Setup(this, this.Card);
		}

		base.Start();
	}

	public void ShowEventIcon( bool bShow )
	{
		this.citizenIcon.ShowEventIcon( bShow );
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The UI objects live under FieldPanel, not under this character, so they must be
		// destroyed explicitly.
		if (null != this.citizenObject)
		{
			Destroy(this.citizenObject);
		}
		if (null != this.townAddValueObject)
		{
			Destroy(this.townAddValueObject);
		}

		this.citizenObject = null;
		this.citizenIcon = null;
		this.townAddValueObject = null;
		this.townAddValue = null;
	}




	/// <summary>
	/// 待機モーション.
	/// </summary>
	public override void PlayMotionIdle()
	{
		this.currentAnimationName = Motion.GetAnimationNameByType(Motion.Type.Idle, this.unit.Card.motionType);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	/// <summary>
	/// 歩きモーション.
	/// </summary>
	public override void PlayMotionWalk()
	{
		this.currentAnimationName = Motion.GetAnimationNameByType(Motion.Type.Walk, this.unit.Card.motionType);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	/// <summary>
	/// 走りモーション.
	/// </summary>
	public override void PlayMotionRun()
	{
		// Units with a TownCitizenController walk instead of running, matching GetRunSpeed below.
		TownCitizenController TownCitizen = this.GetComponent<TownCitizenController>();
		if (null != TownCitizen)
		{
			PlayMotionWalk();
		}
		else
		{
			this.currentAnimationName = Motion.GetAnimationNameByType(Motion.Type.Run, this.unit.Card.motionType);
			Motion.CrossFade(this.animation, this.currentAnimationName);
		}
	}

	public override float GetRunSpeed()
	{
		TownCitizenController TownCitizen = this.GetComponent<TownCitizenController>();
		if (null != TownCitizen)
		{
			return GetWalkSpeed();
		}
		return base.GetRunSpeed();
	}



	public void OnSelectPlayer()
	{
		if (Singleton<TownManager>.I.NowPlayingMode != TownManager.PlayingMode.MyHome)
		{
			return;
		}

		// The non-short-circuit | evaluates all five statuses; any released one opens a talk
		// event. Card must be non-null here.
		if ((this.Card.talkEventName0Status == CharacterEvent.Status.Released)
				| (this.Card.talkEventName1Status == CharacterEvent.Status.Released)
				| (this.Card.talkEventName2Status == CharacterEvent.Status.Released)
				| (this.Card.talkEventName3Status == CharacterEvent.Status.Released)
				| (this.Card.talkEventName4Status == CharacterEvent.Status.Released))
		{
			// イベントフラグが立っている時は、話しかける.
			this.TalkEvent();
		}
		else if (this.Card.loveMax <= this.Card.love)
		{
			// MAXならば、話しかける.
			if (this.Card.talkEventName5Status == CharacterEvent.Status.UnReleased)
			{
				// Love is at max and talk event 5 is still unreleased, so TownManager starts that
				// event instead of greeting.
				Singleton<TownManager>.I.AwakeEvent(this);
			}
			else
			{
				// アクション中には動かない.
				if ((this.StateContext.CurrentState as CharacterStateAction) != null)
				{
					return;
				}
				// スキです.
				this.GreetFlag = 1;
				this.Greet();
			}
		}
		else
		{
			// アクション中には動かない.
			if ((this.StateContext.CurrentState as CharacterStateAction) != null)
			{
				return;
			}
			// こんちゃ.
			this.Greet();
		}
	}

	public void Greet()
	{
		// Integer Random.Range excludes its maximum, so the emotion is 0..2 and the voice is
		// Random_0 plus 0..4.
		PlayEmotion((Refer.EmotionType)Random.Range(0, 3), false);
		SoundManager.VoiceType voice = (SoundManager.VoiceType)(SoundManager.VoiceType.Random_0 + Random.Range(0, 5));
		Singleton<SoundManager>.I.PlayVoice(this.Card.cardId, voice);

		// 話しかけ振り向き.
		Vector3 toCenter = this.myTransform.forward;
		// Outside walking mode the citizen turns toward the camera root; in walking mode it turns
		// toward the player character.
		if (Singleton<TownManager>.I.IsWalkingMode == false)
		{
			toCenter = Singleton<CameraManager>.I.root3D.transform.position - this.myTransform.position;
		}
		else
		{
			toCenter = Singleton<CharacterManager>.I.myChara.myTransform.position - this.myTransform.position;
		}
		// Flattening y keeps the turn horizontal.
		toCenter.y = 0;
		TargetRotate = Util.LookRotation(toCenter);

		if (this.GreetFlag == 0)
		{
			// 好感度更新.
			this.GreetFlag = 1;
			// Example: love 40 and addLove 5 animate the gauge from 40 to 45.
			StartCoroutine(this.LoveUpActing(this.Card.love, this.Card.love + this.Card.addLove, this.Card.loveMax));
			// 通信飛ばす.
			Singleton<TownManager>.I.RequestGreet(this);
		}
	}

	public void TalkEvent()
	{
		// The first released slot, from 0 to 4, is the one opened.
		string talkEventName = string.Empty;
		if (this.Card.talkEventName0Status == CharacterEvent.Status.Released)
		{
			talkEventName = this.Card.talkEventName0;
		}
		else if (this.Card.talkEventName1Status == CharacterEvent.Status.Released)
		{
			talkEventName = this.Card.talkEventName1;
		}
		else if (this.Card.talkEventName2Status == CharacterEvent.Status.Released)
		{
			talkEventName = this.Card.talkEventName2;
		}
		else if (this.Card.talkEventName3Status == CharacterEvent.Status.Released)
		{
			talkEventName = this.Card.talkEventName3;
		}
		else if (this.Card.talkEventName4Status == CharacterEvent.Status.Released)
		{
			talkEventName = this.Card.talkEventName4;
		}
		else
		{
			return;
		}

		TownCitizenController controller = this.GetComponent<TownCitizenController>();
		// Requires a TownCitizenController; its thinking stops until the talk closes.
		controller.SetStopThinking(true);
		Idle();

		// Camera and UI stay locked while the talk is open; the close callback unlocks them,
		// resumes thinking and sends the talk-end request.
		Singleton<TownManager>.I.SetRegulateCamera(true);
		Singleton<TownManager>.I.InRegulateUI();

		Singleton<UIManager>.I.CommonUI.OpenTalk(talkEventName, this.gameObject, () =>
		{
			// 会話してからのイベント.
			Singleton<TownManager>.I.OutRegulateUI();

			Singleton<TownManager>.I.SetRegulateCamera(false);
			controller.SetStopThinking(false);
			Singleton<TownManager>.I.RequestTalkEnd(this);
		});
	}

	private IEnumerator LoveUpActing(int nowValue, int nextValue, int maxValue)
	{
		this.IsPlayLoveup = true;

		UIPanel panel = this.citizenObject.GetComponent<UIPanel>();
		// The panel is raised while the animation plays and restored to its normal depth once
		// ProcessLoveUp finishes.
		panel.depth = TownCharacter.actingDepth;

		// アドバンス！
		this.townAddValue.Show(this.gameObject, (nextValue - nowValue), new Color(1.0f, 0.68f, 1.0f), 2.0f);

		// 彼女のパネルが上がってきて、"もっと好き"が伸びる.
		yield return StartCoroutine(this.citizenIcon.ProcessLoveUp(nowValue, nextValue, maxValue));

		panel.depth = this.depth;

		this.IsPlayLoveup = false;
	}
}
