/*
 * Plays the quest-clear result screen as one coroutine that walks the State enum. Setup shows the
 * pre-quest status and gathers image paths, LoadAssets fetches them into assets, and Open then
 * runs the phases in order. Each phase starts iTween animations or a coroutine whose completion
 * moves m_State one step forward, while OpenImp polls m_State or a local counter every frame
 * before starting the next phase. Background taps go through Skip, which completes the current
 * phase's named tweens, and a second tap makes each later phase skip itself through SkipAuto. The
 * player-next button chains the helper follow offer, the reward summary and Close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_Result : MonoBehaviour
{
	[SerializeField]
	private GameObject m_PlaceChara;				// キャラ用の配置場所
	[SerializeField]
	private GameObject m_PlacePlayer;				// プレイヤー用の配置場所
	[SerializeField]
	private GameObject m_WindowSubMission;			// サブミッション用ウィンドウ
	[SerializeField]
	private GameObject m_WindowQuestInfo;			// クエスト情報ウィンドウ
	[SerializeField]
	private GameObject m_WindowPlayer;				// プレイヤー用ウィンドウ
	[SerializeField]
	private GameObject m_WindowWon;					// Won用ウィンドウ
	[SerializeField]
	private GameObject m_WindowBattlePoint;			// Battle Point用ウィンドウ
	[SerializeField]
	private GameObject m_PlaceGold;					// ゴールド用ウィンドウ
	[SerializeField]
	private GameObject m_PlaceSoul;					// ソウル用ウィンドウ
	[SerializeField]
	private GameObject m_PlaceLabelLove;			// Love用ラベルウィンドウ
	[SerializeField]
	private GameObject m_PlaceLabelReward;			// Reward用ラベルウィンドウ
	[SerializeField]
	private GameObject m_PlaceLove;					// Love用ウィンドウ
	[SerializeField]
	private GameObject m_PlaceDrop;					// ドロップ品用ウィンドウ
	[SerializeField]
	private GameObject m_PlaceCard;					// ドロップ品用カード
	[SerializeField]
	private GameObject m_PlaceLogoItemBoost;		// アイテムブーストロゴ配置
	[SerializeField]
	private UISprite m_SpriteWonBG;					// Won背景用BG					
	[SerializeField]
	private UIButton m_ButtonCharaNext;				// ボタンキャラ次へ
	[SerializeField]
	private UIButton m_ButtonPlayerNext;			// ボタンプレイヤー次へ
	[SerializeField]
	private GameObject m_ButtonPlayerNextObject;	// ボタンプレイヤー次へオブジェクト
	[SerializeField]
	private GameObject m_ButtonBGObject;			// ボタン背景オブジェクト
	[SerializeField]
	private UILabel m_LabelLocationName;			// 地名ラベル
	[SerializeField]
	private UILabel m_LabelQuestName;				// クエスト名ラベル
	[SerializeField]
	private UILabel m_LabelLevel;					// レベルラベル
	[SerializeField]
	private UILabel m_LabelLevelAdd;				// レベル増加ラベル
	[SerializeField]
	private UILabel m_LabelLevelUp;					// レベルアップラベル
	[SerializeField]
	private UILabel m_LabelExp;						// EXPラベル
	[SerializeField]
	private UILabel m_LabelExpAdd;					// EXP増加ラベル
	[SerializeField]
	private UISlider m_SliderExp;					// EXPスライダー
	[SerializeField]
	private UILabel m_LabelExpAt;					// EXP次ラベル
	[SerializeField]
	private UILabel m_LabelGold;					// ゴールドラベル
	[SerializeField]
	private UILabel m_LabelGoldAdd;					// ゴールド増加ラベル
	[SerializeField]
	private UILabel m_LabelSoul;					// ソウルラベル
	[SerializeField]
	private UILabel m_LabelSoulAdd;					// ソウル増加ラベル
	[SerializeField]
	private UILabel m_LabelCardNothing;				// カードなしラベル
	[SerializeField]
	private UILabel m_LabelBpClass;					// BP階級ラベル
	[SerializeField]
	private UILabel m_LabelBp;						// BPラベル
	[SerializeField]
	private UILabel m_LabelTotalBp;					// 総BPラベル
	[SerializeField]
	private UILabel m_LabelNextClassBp;				// BPラベル
	[SerializeField]
	private UISprite m_SpriteRoll;					// サブミッションの替わりとなるロゴ
	[SerializeField]
	private UISlider m_SliderTotalBp;				// 総BPスライダー
	[SerializeField]
	private List<UITexture> m_TextureCards;			// カードテクスチャ
	[SerializeField]
	private List<UITexture> m_TextureCharacters;	// キャラテクスチャ
	[SerializeField]
	private List<UISprite> m_SpriteStars;			// サブミッション⭐️
	[SerializeField]
	private List<UISprite> m_SpriteStarsShines;		// サブミッション⭐️光
	[SerializeField]
	private List<UILabel> m_LabelStars;				// サブミッションラベル
	[SerializeField]
	private List<GameObject> m_ResultCharaListItemParents;	// リザルトキャラリストのアイテム親

	[SerializeField]
	private List<UI_ResultLoveListItem> m_ResultLoveListItems;	// リザルトキャラリストのアイテム
	[SerializeField]
	private List<UILabel> m_LabelDropNums;					// ドロップ品の戦闘中の数
	[SerializeField]
	private UI_ResultRewardDialog m_ResultRewardDialog;		// リザルトの報酬通知ダイアログ

	/// <summary>
	/// Filled by Setup. Its userStatus before/after pairs, its per-level tables and its rewards
	/// feed every phase.
	/// </summary>
	public QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();	// クエストリザルト情報
	/// <summary>
	/// Drop icon paths in the order cards, weapons, items, one entry per dropped object, so
	/// duplicates repeat. OpenImp groups equal paths into one frame with a count.
	/// </summary>
	private List<string> m_DropItemPaths = new List<string>();					// アイテムのパス
	/// <summary>
	/// One bust image path per result card, in userCards order, with an empty string when the card
	/// is not in the stock list. OpenImp indexes the loaded textures by the same position.
	/// </summary>
	private List<string> m_CharaImagePaths = new List<string>();				// キャラ画像のパス
	/// <summary>
	/// Filled by Awake, one per parent slot. Only the Chara state's skip touches them.
	/// </summary>
	private List<UI_ResultCharaListItem> m_ResultCharaListItems = new List<UI_ResultCharaListItem>(); // アイテムリスト
	/// <summary>
	/// InitUI applies this to the next-exp, gold and soul labels when the matching boost is active.
	/// </summary>
	private Color m_BoostLabelColor = new Color(1.0f, 0.27f, 0.43f, 1.0f);		// ブースト時のラベル色

	/// <summary>
	/// Level the exp bar is currently drawn for. It advances one step per level-up while the exp
	/// tween replays.
	/// </summary>
	private int m_NowLevel = 0;													// レベル
	private int m_NowBpLevel = 0; 												// BPレベル
	/// <summary>
	/// Current tweened exp value. It carries into the next segment after each level-up, so the bar
	/// resumes where it stopped.
	/// </summary>
	private float m_NowExp = 0.0f;												// 経験値
	private float m_NowBp = 0.0f;												// BP
	/// <summary>
	/// Shared by the exp, BP, gold and soul update callbacks. A count sound plays on every second
	/// update, and the parity carries over from one phase to the next.
	/// </summary>
	private int m_CountSE = 0;													// SEカウント
	/// <summary>
	/// Background taps since the last reset. At two or more, IsSkipAll makes SkipAuto skip each new
	/// phase as it starts.
	/// </summary>
	private int m_SkipCount = 0;												// スキップボタンを押したカウント
	/// <summary>
	/// Null until LoadAssets' callback runs. OpenImp and StartAllAreaClearActing look up textures
	/// and models in it by path.
	/// </summary>
	private AssetsModel assets = null;											// アセットデータ

	/// <summary>
	/// Stored by OpenImp and invoked at most once, by Close.
	/// </summary>
	private System.Action m_OnClose;											// クローズ時のコールバック

	/// <summary>
	/// Advanced by one at the end of each phase. OpenImp waits on it and Skip switches on it, so
	/// the enum order is the phase order.
	/// </summary>
	public UI_Result.State m_State = UI_Result.State.Chara;						// ステート
	public enum State
	{
		Chara,
		Wait,
		Star,
		Exp,
		Love,
		Gold,
		Soul,
		Drop,
		Complete,
	}

	//
	// Monovirours
	//

	/// <summary>
	/// 生成時イベント
	/// </summary>
	private void Awake()
	{
		// 初期化
		// キャラリストのアイテムを生成。
		m_ResultCharaListItemParents.Select((v, i) => new { v, i }).ToList().ForEach(c =>
		{
			// Each parent gets its own instance of the prefab, reset to unit scale and zero offset
			// so it sits exactly on the parent. Each instance starts hidden.
			var obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultCharaListItem")) as GameObject;
			obj.transform.parent = c.v.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			var item = obj.GetComponent<UI_ResultCharaListItem>();
			this.m_ResultCharaListItems.Add(item);
			item.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(System.Action onComplete)
	{
		// Open returns at once. The phases run in the coroutine, and m_OnClose fires later, from
		// Close.
		StartCoroutine(OpenImp(onComplete));
	}
	private IEnumerator OpenImp(System.Action onComplete)
	{
		this.m_OnClose = onComplete;

		// テクスチャ取得
		var dropAssetPathList = new List<Texture2D>();
		// This needs the load started by Setup to have finished, because assets is null before its
		// callback. Both texture lists keep the order of their path lists, so later index lookups
		// line up.
		this.m_DropItemPaths.ForEach(c => {dropAssetPathList.Add((assets.results[c].asset) as Texture2D);});
		var charaAssetPathList = new List<Texture2D>();
		this.m_CharaImagePaths.ForEach(c => {charaAssetPathList.Add((assets.results[c].asset) as Texture2D);});

		// ブースト
		if (this.m_Result.IsBoosted())
		{
			// The logo is parented under m_PlaceLogoItemBoost, which InitUI hid, so it becomes
			// visible only after the star phase. If the prefab cannot be loaded, no logo is shown.
			var path = "Logo/Prefabs/logo_itemboost";
			var trefab = Resources.Load(path);
			if (trefab != null)
			{
				var logo = (Instantiate(trefab) as GameObject).GetComponent<LogoItemBoost>();
				logo.transform.parent = this.m_PlaceLogoItemBoost.transform;
				logo.transform.localPosition = Vector3.zero;
				logo.transform.localScale = Vector3.one;
			}
		}

		// ここからリザルトの演出を開始出来る
		this.m_State = UI_Result.State.Star;

		// キャラを表示しているならプレイヤー用に変更
		this.m_PlaceChara.gameObject.SetActive(false);
		// The character panel is swapped for the player panel. From here on the state is Star, so
		// background taps already complete the star tweens.
		this.m_PlacePlayer.gameObject.SetActive(true);

		// Love
		var index = 0;
		// IsValid is checked before I, so a missing CoopManager counts as solo play.
		var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// Co-op results show battle points instead of sub-missions and card affection. The windows
		// shift down and the drop area takes over the affection slot. index stays 0, which later
		// skips the Love phase.
		if (isCoop)
		{
			// 協力クエストならLoveお預け
			this.m_WindowQuestInfo.transform.localPosition += Vector3.down * 200.0f;
			this.m_WindowSubMission.gameObject.SetActive(false);
			this.m_WindowBattlePoint.gameObject.SetActive(true);
			this.m_WindowPlayer.transform.localPosition += Vector3.down * 270.0f;
			this.m_WindowWon.transform.localPosition += Vector3.down * 270.0f;
			this.m_PlaceDrop.transform.localPosition = this.m_PlaceLove.transform.localPosition;
			this.m_SpriteWonBG.height = 480;
		}
		else
		{
			// Love
			{
				var cardIndex = 0;
				// index counts filled affection slots, and cardIndex tracks the position in
				// userCards, which matches charaAssetPathList. Excluded cards advance only
				// cardIndex. Example: cards A (excluded), B and C fill slots 0 and 1 with the
				// images at positions 1 and 2.
				foreach (var card in this.m_Result.userCards)
				{
					// First throws on an empty sequence, so every result card must exist in
					// stockCards at this point.
					var ce = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(s => s.ucId == card.before.ucId);
					var c = ce.First();
					if (c.excludeFlag == 1)
					{
						cardIndex++;
						continue;
					}
					this.m_ResultLoveListItems[index].SetupCard(c, card, charaAssetPathList[cardIndex++]);
					index++;
				}
				// 残りをNobody状態に
				for (var i = index; i < 4; ++i)
				{
					// Slots past the last shown card, up to the fixed four, show the empty state.
					this.m_ResultLoveListItems[i].SetupNobody();
				}
				// With no card shown, the Next button moves up 260, the drop area moves into the
				// affection slot and the Won background shrinks, the same layout as co-op.
				if (index <= 0)
				{
					this.m_ButtonPlayerNextObject.transform.localPosition += Vector3.up * 260.0f;
					this.m_PlaceDrop.transform.localPosition = this.m_PlaceLove.transform.localPosition;
					this.m_SpriteWonBG.height = 480;
				}
			}
		}

		// クエスト情報とサブミッションを表示
		var doneCount = 2;
		var DOT = 0.4f;
		var _DOT = 0.25f;
		var _DDT = 0.0f;
		var __DDT = 0.125f;
		// MoveFrom starts the quest window 320 units above its place and bounces it back in. The
		// sub-mission window, or the co-op roll logo, follows after 0.125 s.
		var _EP = this.m_WindowQuestInfo.transform.localPosition + Vector3.up * 320;
		this.m_WindowQuestInfo.gameObject.SetActive(true);
		iTween.MoveFrom(this.m_WindowQuestInfo.gameObject, iTween.Hash
		(
			"position", _EP, "time", DOT, "delay", _DDT, "islocal", true,
			"easetype", iTween.EaseType.easeOutElastic,
			"oncomplete", new System.Action<Vector3>((Vector3 v) => { doneCount--; })
		));
		var _EP_ = Vector3.zero;
		GameObject me = null;
		// Co-op slides the roll logo in from the left over 0.8 s. Solo play slides the sub-mission
		// window in from the right over 0.25 s.
		if (isCoop)
		{
			_DOT = 0.8f;
			me = this.m_SpriteRoll.gameObject;
			_EP_ = me.transform.localPosition + Vector3.left * 1280;
		}
		else
		{
			me = this.m_WindowSubMission.gameObject;
			_EP_ = me.transform.localPosition + Vector3.right * 1280;
		}
		me.SetActive(true);
		var h = iTween.Hash
		(
			"position", _EP_, "time", _DOT, "delay", __DDT, "islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete", new System.Action<Vector3>((Vector3 v) => { doneCount--; })
		);
		iTween.MoveFrom(me, h);
		// doneCount starts at 2 for the two slide-ins, and each oncomplete decrements it. This
		// loop polls once per frame until both report done.
		while (doneCount > 0) {yield return new WaitForEndOfFrame();}

		// 協力クエストならBP
		if (isCoop)
		{
			// The BP tween runs only up to the cap of the current class, and further classes are
			// replayed from OnCompleteBpEffect. Its last step moves Star to Exp, taking the place
			// of the star effect.
			this.m_NowBpLevel = this.m_Result.userStatus.before.bpLevel;
			this.m_NowBp = this.m_Result.userStatus.before.bp;
			this.StartBpEffect(this.m_NowBp, Mathf.Min(this.m_Result.userStatus.after.bp, GetBpMax(this.m_NowBpLevel)));
		}
		else
		{
			// 星を順番に表示
			this.StartStarEffect();
		}

		// Both branches end by advancing past Star. The all-area bonus then runs and must finish
		// before the Won window appears.
		while (this.m_State == UI_Result.State.Star) {yield return new WaitForEndOfFrame();}
		yield return StartCoroutine(StartAllAreaClearActing());

		// WON、名前、OPENを表示
		if (this.m_Result.IsBoosted())
		{
			// The boost logo created earlier becomes visible only now.
			this.m_PlaceLogoItemBoost.gameObject.SetActive(true);
		}
		// ww counts the Won scale-in and the player window slide-in. The slide-in plays the count
		// sound when it arrives.
		var ww = 2;
		var _W_DOT = 0.25f;
		var _W_DDT = 0.0f;
		var __W_DDT = 0.125f;
		this.m_WindowWon.gameObject.SetActive(true);
		iTween.ScaleFrom(this.m_WindowWon.gameObject, iTween.Hash
		(
			"y", 0.0f, "time", _W_DOT, "delay", _W_DDT, "islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete", new System.Action<Vector3>((Vector3 v) => { ww--; })
		));
		var _I_EP = this.m_WindowPlayer.transform.localPosition + Vector3.right * 1280;
		this.m_WindowPlayer.gameObject.SetActive(true);
		iTween.MoveFrom(this.m_WindowPlayer.gameObject, iTween.Hash
		(
			"position", _I_EP, "time", _W_DOT, "delay", __W_DDT, "islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete", new System.Action<Vector3>((Vector3 v) =>
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
				ww--;
			})
		));
		while (ww > 0) {yield return new WaitForEndOfFrame();}

		// レベル、経験値を順に更新
		{
			// The exp tween starts from the pre-quest values and stops at the current level's cap.
			// Each level-up restarts it from OnCompleteExpEffect, which finally moves Exp to Love.
			this.m_NowLevel = this.m_Result.userStatus.before.level;
			this.m_NowExp = this.m_Result.userStatus.before.exp;

			// 経験値の演出
			this.StartExpEffect(this.m_NowExp, Mathf.Min(this.m_Result.userStatus.after.exp, GetExpMax(this.m_NowLevel)));

			// Calling SkipAuto right after a phase starts lets a double-tapped skip finish that
			// phase straight away.
			this.SkipAuto();
		}
		// m_State has been Exp since the star phase ended, so this loop lasts exactly as long as
		// the exp tween chain, level-up popups included.
		while (this.m_State == UI_Result.State.Exp) {yield return new WaitForEndOfFrame();}

		// 親密
		if (index > 0)
		{
			// Love表示エフェクト
			{
				// The affection label scales in horizontally while the list slides start at the
				// same time. StartLoveEffectImpl moves Love to Gold when it is done.
				var _L_DOT = 0.25f;
				var _L_DDT = 0.0f;
				this.m_PlaceLabelLove.gameObject.SetActive(true);
				iTween.ScaleFrom(this.m_PlaceLabelLove.gameObject, iTween.Hash
				(
					"x", 0.0f, "time", _L_DOT, "delay", _L_DDT, "islocal", true,
					"easetype", iTween.EaseType.easeInSine,
					"oncomplete", new System.Action<Vector3>((Vector3 v) => {})
				));

				this.StartLoveEffect();
			}
		}
		else
		{
			// ないなら絶対親密以降に進む
			yield return new WaitForEndOfFrame();
			// With no affection card to show, the state is moved from Love to Gold by hand after
			// one frame.
			this.m_State = (UI_Result.State)((int)this.m_State + 1);
		}
		this.SkipAuto();
		while (this.m_State == UI_Result.State.Love) {yield return new WaitForEndOfFrame();}

		// 報酬リスト
		var rewardCount = 1;
		{
			var _R_DOT = 0.25f;
			var _R_DDT = 0.0f;
			// Only the reward label's scale-in is waited on, and the state stays Gold.
			this.m_PlaceLabelReward.gameObject.SetActive(true);

			iTween.ScaleFrom(this.m_PlaceLabelReward.gameObject, iTween.Hash
			(
				"x", 0.0f, "time", _R_DOT, "delay", _R_DDT, "islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete", new System.Action<Vector3>((Vector3 v) => {rewardCount--;})
			));
		}
		while (rewardCount > 0) {yield return new WaitForEndOfFrame();}

		// ゴールド表示
		var goldCount = 1;
		{
			var _G_DOT = 0.25f;
			var _G_DDT = 0.0f;
			var ep = this.m_PlaceGold.transform.localPosition;
			// The gold row slides in from 1280 to the right. Its oncomplete restores the saved
			// position, so a completed tween always leaves the row in place. Skip in Gold matches
			// this tween by the name gold_slidein.
			var _ep = this.m_PlaceGold.transform.localPosition + Vector3.right * 1280;
			this.m_PlaceGold.gameObject.SetActive(true);
			iTween.MoveFrom(this.m_PlaceGold.gameObject, iTween.Hash
			(
				"name", "gold_slidein",
				"position", _ep, "time", _G_DOT, "delay", _G_DDT, "islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete", new System.Action<Vector3>((Vector3 v) =>
				{
					this.m_PlaceGold.transform.localPosition = ep;
					goldCount--;
				})
			));
			this.SkipAuto();
		}
		while (goldCount > 0) {yield return new WaitForEndOfFrame();}

		// 増加分はパーセントで表示し、そのパーセントの数値が増えているように見せる
		var newGold = this.m_Result.userStatus.after.gold - this.m_Result.userStatus.before.gold;
		var itweenon1 = new System.Action<float>((float val) =>
		{
			this.m_CountSE++;
			if ((this.m_CountSE % 2) == 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
			}
			// val runs from 0 to 1, so the label shows that fraction of the gain. Example: a gain
			// of 1,500 at val 0.4 reads 600.
			var ng = newGold * val;
			this.m_LabelGoldAdd.text = ng.ToString("#,0");
		});
		var itweenon2 = new System.Action(() =>
		{
			// Forces the final value so the label ends on the exact gain even when the tween is
			// completed early, then moves Gold to Soul.
			itweenon1(1.0f);
			this.m_State = (UI_Result.State)((int)this.m_State + 1);
		});
		// The gain is after minus before, not the new total. A gain of 0 or less shortens the
		// count to 0.01 s, so the phase still ends through oncomplete.
		iTween.ValueTo(this.gameObject, iTween.Hash(
				"name", "gold",
				"from", 0, "to", 1,
				"time", newGold > 0 ? 1.0f : 0.01f,
				"onupdate", itweenon1, "oncomplete", itweenon2
			));
		this.SkipAuto();
		while (this.m_State == UI_Result.State.Gold) {yield return new WaitForEndOfFrame();}

		// ソウル表示
		var soulCount = 1;
		{
			var _S_DOT = 0.25f;
			var _S_DDT = 0.0f;
			var ep = this.m_PlaceSoul.transform.localPosition;
			var _ep = this.m_PlaceSoul.transform.localPosition + Vector3.right * 1280;
			this.m_PlaceSoul.gameObject.SetActive(true);
			iTween.MoveFrom(this.m_PlaceSoul.gameObject, iTween.Hash
			(
				"name", "soul_slidein",
				"position", _ep, "time", _S_DOT, "delay", _S_DDT, "islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete", new System.Action<Vector3>((Vector3 v) =>
				{
					this.m_PlaceSoul.transform.localPosition = ep;
					soulCount--;
				})
			));
		}
		yield return new WaitForEndOfFrame();
		this.SkipAuto();
		while (soulCount > 0) {yield return new WaitForEndOfFrame();}

		// 増加分はパーセントで表示し、そのパーセントの数値が増えているように見せる
		var newSoul = this.m_Result.userStatus.after.soul - this.m_Result.userStatus.before.soul;
		// 0.0から1.0までカウントアップする
		var itweens1 = new System.Action<float>((float val) =>
		{
			this.m_CountSE++;
			if ((this.m_CountSE % 2) == 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
			}
			var ng = newSoul * val;
			this.m_LabelSoulAdd.text = ng.ToString("#,0");
		});
		// 0.0から1.0までの実行が終わったら次の処理に進める
		var itweens2 = new System.Action(() =>
		{
			itweens1(1.0f);
			this.m_State = (UI_Result.State)((int)this.m_State + 1);
		});
		// Same count-up as the gold gain, driven by the soul difference. Its completion moves Soul
		// to Drop.
		iTween.ValueTo(this.gameObject, iTween.Hash(
				"name", "soul",
				"from", 0, "to", 1,
				"time", newSoul > 0 ? 1.0f : 0.01f,
				"onupdate", itweens1, "oncomplete", itweens2
			));
		this.SkipAuto();
		while (this.m_State == UI_Result.State.Soul) {yield return new WaitForEndOfFrame();}

		// ドロップ品ウインドウ
		{
			// count is the number of card reveals still pending. The last reveal to run queues the
			// closing jingle and the move from Drop to Complete.
			var count = 0;
			var CHW = new System.Action<int, int, int>((int frameIndex, int dropIndex, int nums) =>
			{
				count++;
				var cardTime = 0.1f;
				var itween = new System.Action(() =>
				{
					this.m_TextureCards[frameIndex].gameObject.SetActive(true);
					this.m_TextureCards[frameIndex].mainTexture = dropAssetPathList[dropIndex];
					this.m_TextureCards[frameIndex].color = Color.white;
					this.m_LabelDropNums[frameIndex].text = "x" + nums;
					// The count label stays hidden until the card's pop-in from scale 1.2
					// finishes.
					this.m_LabelDropNums[frameIndex].alpha = 0.0f;
					var nitween = new System.Action(() =>
					{
						this.m_LabelDropNums[frameIndex].alpha = 1.0f;
					});
					iTween.ScaleFrom(this.m_TextureCards[frameIndex].gameObject, iTween.Hash
					(
						"scale", Vector3.one * 1.2f, "time", cardTime, "islocal", true,
						"oncomplete", nitween
					));
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, -5.0f);

					// Only the reveal that brings count back to 0 starts drop_after, a 0.25 s
					// pause before the jingle and the state step.
					if ((--count) <= 0)
					{
						iTween.ValueTo(this.gameObject, iTween.Hash
						(
							"name", "drop_after",
							"from", 0, "to", 1,
							"time", 0.25f,
							"onupdate", string.Empty,
							"oncomplete", new System.Action(() =>
							{
								Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
								this.m_State = (UI_Result.State)((int)this.m_State + 1);
							})
						));
					}
				});
				// Frame i waits 0.1 s × i and then runs for 0.1 s, so frames 0, 1 and 2 are
				// revealed at 0.1, 0.2 and 0.3 s.
				iTween.ValueTo(this.gameObject, iTween.Hash
				(
					"name", "drop",
					"from", 0, "to", 1,
					"time", cardTime, "delay", cardTime * frameIndex,
					"onupdate", string.Empty,
					"oncomplete", itween
				));
			});
			// Distinct keeps first-seen order, and kinds beyond m_TextureCards.Count are dropped.
			// Each frame shows the texture of its first occurrence and its number of occurrences.
			// Example: paths [a, b, a] give frame 0 = a x2 from index 0 and frame 1 = b x1 from
			// index 1.
			var dropKindOfNames = this.m_DropItemPaths.Distinct().ToArray();
			var dropKindOfCounts = Mathf.Min(dropKindOfNames.Length, this.m_TextureCards.Count);
			for(var i = 0; i < dropKindOfCounts; ++i)
			{
				var currentKindCount = this.m_DropItemPaths.Where(x => x == dropKindOfNames[i]).Count();
				var dropIndex = this.m_DropItemPaths.IndexOf(dropKindOfNames[i]);
				CHW(i, dropIndex, currentKindCount);
			}
			// No frame was scheduled, so the empty label replaces the cards and Drop moves to
			// Complete at once.
			if (count <= 0)
			{
				// ドロップ品が全くない場合はなし表示にして次へ
				this.m_PlaceCard.gameObject.SetActive(false);
				this.m_LabelCardNothing.gameObject.SetActive(true);
				this.m_State = (UI_Result.State)((int)this.m_State + 1);
			}

			this.SkipAuto();
		}
		while (this.m_State == UI_Result.State.Drop) {yield return new WaitForEndOfFrame();}

		// ボタン表示
		{
			// Disabling the background button's collider ends tap-to-skip once every phase is
			// done.
			this.m_ButtonBGObject.collider.enabled = false;
			this.m_ButtonPlayerNext.gameObject.SetActive(true);
			// The player-next button scales in from zero, and a press on it reaches OnButton's
			// default branch. Only after this is the global player status replaced by the
			// post-quest values, so every earlier phase still sees the pre-quest status there.
			iTween.ScaleFrom(this.m_ButtonPlayerNextObject, iTween.Hash(
				"scale", Vector3.zero, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeInSine));

			//リザルトからデータ更新
			Singleton<GlobalDataManager>.I.m_Player.status = this.m_Result.userStatus.after;
		}
	}

	/// <summary>
	/// Plays the complete-bonus logo with the model of the first all-clear reward weapon, then
	/// shows an OK dialog. It yields at once when the reward is invalid or carries no weapon. The
	/// model comes from assets, where LoadAssets put every all-clear weapon path.
	/// </summary>
	private IEnumerator StartAllAreaClearActing()
	{
		if (!this.m_Result.retRewards.subMissionAllClearRewards.IsValid)
		{
			yield break;
		}
		var itemName = string.Empty;
		GameObject itemObject = null;
		if (0 < this.m_Result.retRewards.subMissionAllClearRewards.getWeapons.Count())
		{
			itemObject = Instantiate(assets.results[WeaponModel.GetModelPath(this.m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].weaponId)].asset) as GameObject;
			itemName = this.m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].name;
		}
		if (null == itemObject)
		{
			yield break;
		}
		// The logo prefab is instantiated without a parent, at zero position and unit scale.
		var logoObject = Instantiate(Resources.Load("Logo/Prefabs/logo_completebonus")) as GameObject;
		logoObject.transform.localPosition = Vector3.zero;
		logoObject.transform.localScale = Vector3.one;
		var animation = logoObject.transform.GetComponentInChildren<Animation>();
		var transformLogo = logoObject.transform.FindChild("logo");
		var transformBase = transformLogo.transform.FindChild("base");
		Transform transformItem = null;
		if (0 < this.m_Result.retRewards.subMissionAllClearRewards.getWeapons.Count())
		{
			// Each weapon type has its own anchor under logo/base. The model takes the anchor's
			// layer and is reset onto it with zero offset, unit scale and no rotation.
			switch (this.m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].WeaponType)
			{
			case Refer.WeaponType.Sword:
				transformItem = transformBase.FindChild("posision_swd");
				break;
			case Refer.WeaponType.Axe:
				transformItem = transformBase.FindChild("posision_axe");
				break;
			case Refer.WeaponType.Bow:
				transformItem = transformBase.FindChild("posision_bow");
				break;
			case Refer.WeaponType.Glove:
				transformItem = transformBase.FindChild("posision_glv");
				break;
			case Refer.WeaponType.Rod:
				transformItem = transformBase.FindChild("posision_rod");
				break;
			case Refer.WeaponType.Spear:
				transformItem = transformBase.FindChild("posision_lnc");
				break;
			}
		}
		else
		{
			transformItem = transformBase.FindChild("position");
		}
		itemObject.layer = transformItem.gameObject.layer;
		itemObject.transform.parent = transformItem;
		itemObject.transform.localPosition = Vector3.zero;
		itemObject.transform.localScale = Vector3.one;
		itemObject.transform.localRotation = Quaternion.identity;
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup, false);
		// The coroutine waits frame by frame until the clip stops, then destroys both objects
		// before opening the dialog.
		animation.Play("Take 001");
		while(animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(itemObject);
		Destroy(logoObject);
		// The dialog text is a message format filled with the current area name and the weapon
		// name. isOpen clears when the dialog is answered.
		var isOpen = true;
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, 
			string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_ALL_AREA), Singleton<GlobalDataManager>.I.m_CurrentArea.name, itemName), 
			r => { isOpen = false; });
		while(isOpen)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Gathers every drop icon, card bust and all-clear weapon model path and requests them in one
	/// batch. The callback stores the result in assets before calling onComplete, so anything that
	/// reads assets must run after it.
	/// </summary>
	private void LoadAssets( System.Action onComplete)
	{
		var filenames = new List<string>();
		filenames.AddRange(this.m_DropItemPaths);
		filenames.AddRange(this.m_CharaImagePaths);
		if (this.m_Result.retRewards.subMissionAllClearRewards.IsValid)
		{
			foreach(var weapon in this.m_Result.retRewards.subMissionAllClearRewards.getWeapons)
			{
				filenames.Add(WeaponModel.GetModelPath(weapon.weaponId));
			}
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(filenames, this, retAssets =>
		{
			this.assets = retAssets;
			if (null != onComplete)
			{
				onComplete.Invoke();
			}
		}, true, false);
	}

	/// <summary>
	/// InitUI must run before LoadAssets because it fills the path lists the load reads. Open reads
	/// assets, so it belongs after onComplete.
	/// </summary>
	public void Setup(QuestCompleteModel.Param result, System.Action onComplete)
	{
		// ロードパスと情報保存
		this.m_Result = result;

		// 初期化
		this.InitUI();
		// アセット読み込み.
		this.LoadAssets(() =>
		{
			if (null != onComplete)
			{
				onComplete.Invoke();
			}
		});
	}

	/// <summary>
	/// Clearing the callback after invoking it makes repeated Close calls do nothing. Close also
	/// does nothing before Open has stored a callback.
	/// </summary>
	public void Close()
	{
		if (null != m_OnClose)
		{
			this.m_OnClose.Invoke();
			this.m_OnClose = null;
		}
	}

	//
	// Privates
	//
	private void InitUI()
	{
		// ウィンドウおよびラベルを非活性化
		this.m_WindowQuestInfo.gameObject.SetActive(false);
		// Everything animated later starts hidden, so each phase's SetActive(true) together with
		// MoveFrom or ScaleFrom shows it arriving.
		this.m_WindowSubMission.gameObject.SetActive(false);
		this.m_WindowWon.gameObject.SetActive(false);
		this.m_WindowPlayer.gameObject.SetActive(false);
		this.m_WindowBattlePoint.gameObject.SetActive(false);
		this.m_PlaceGold.gameObject.SetActive(false);
		this.m_PlaceSoul.gameObject.SetActive(false);
		this.m_PlaceLabelLove.gameObject.SetActive(false);
		this.m_PlaceLabelReward.gameObject.SetActive(false);
		this.m_PlaceLogoItemBoost.gameObject.SetActive(false);
		// キャラがいる場合はキャラ用のウィンドウを表示
		this.m_PlaceChara.gameObject.SetActive(true);
		this.m_PlacePlayer.gameObject.SetActive(false);

		this.m_ButtonCharaNext.gameObject.SetActive(false);
		this.m_ButtonPlayerNext.gameObject.SetActive(false);

		// 文字列を設定

		// 地名
		this.m_LabelLocationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;	// 地名の設定
		// クエスト名
		this.m_LabelQuestName.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;		// クエスト名の設定
		// レベル
		this.m_LabelLevel.text = this.m_Result.userStatus.before.level.ToString();				// レベルの設定
		// The add labels stay empty until their phase writes a gain.
		this.m_LabelLevelAdd.text = string.Empty;
		// 経験値
		this.m_LabelExp.text = this.m_Result.userStatus.before.exp.ToString("#,0");				// 経験値
		this.m_LabelExpAdd.text = string.Empty;													// 経験値上昇値
		// The bar shows progress within the pre-quest level. Example: expPrev 100, expNext 300 and
		// exp 200 give 0.5.
		this.m_SliderExp.value = GetExpSliderValue(this.m_Result.userStatus.before.level,
			this.m_Result.userStatus.before.exp);												// スライダー設定
		// Exp still needed for the next level, taken from the same level table.
		this.m_LabelExpAt.text = (GetExpMax(this.m_Result.userStatus.before.level) - this.m_Result.userStatus.before.exp).ToString("#,0");
		//ゴールド
		this.m_LabelGold.text = this.m_Result.userStatus.before.gold.ToString("#,0");
		this.m_LabelGoldAdd.text = string.Empty;
		// ソウル
		this.m_LabelSoul.text = this.m_Result.userStatus.before.soul.ToString("#,0");
		this.m_LabelSoulAdd.text = string.Empty;
		// レベルアップ
		this.m_LabelLevelUp.gameObject.SetActive(false);
		// BPレベル
		this.m_LabelBpClass.text = this.m_Result.userStatus.before.bpName;
		// The gained-BP label starts at 0 and changes only while the BP tween shows a positive
		// gain.
		this.m_LabelBp.text = "0";
		this.m_LabelNextClassBp.text = (GetBpMax(this.m_Result.userStatus.before.bpLevel)).ToString("#,0");
		this.m_SliderTotalBp.value = GetBpSliderValue(
			this.m_Result.userStatus.before.bpLevel,
			this.m_Result.userStatus.before.bp
			);

		// ブースト時はラベルの色を変える
		this.m_LabelExpAt.color = this.m_Result.IsBoostedExp() == true ? this.m_BoostLabelColor : this.m_LabelExpAt.color;
		this.m_LabelSoulAdd.color = this.m_Result.IsBoostedSoul() == true ? this.m_BoostLabelColor : this.m_LabelSoulAdd.color;
		this.m_LabelGoldAdd.color = this.m_Result.IsBoostedMoney() == true ? this.m_BoostLabelColor : this.m_LabelGoldAdd.color;

		// パスの登録とアイテムおよびLove
		foreach (var card in this.m_Result.userCards)
		{
			// 画像保存
			var cl = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(s => s.ucId == card.before.ucId);
			// Cards missing from stockCards get an empty path, which keeps one entry per result
			// card.
			var c = cl.Count() > 0 ? cl.First() : null;
			var path = c != null ? c.GetImagePath(CardModel.Param.ImageKind.Bust) : string.Empty;
			this.m_CharaImagePaths.Add(path);
		}
		foreach (var u in this.m_ResultLoveListItems)
		{
			u.gameObject.SetActive(false);
		}

		// アイテムのアイコンパスを保存
		var itemPath = new List<string>();
		var weaponPath = new List<string>();
		var cardPath = new List<string>();
		this.m_DropItemPaths.Clear();
		// The order is cards, then weapons, then items. The frame sizing below and the grouping in
		// OpenImp both depend on this order.
		foreach (var card in this.m_Result.retRewards.drops.getCards)
		{
			var cl = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(s => s.ucId == card);
			var c = cl.Count() > 0 ? cl.First() : null;
			var path = c != null ? c.GetImagePath(CardModel.Param.ImageKind.Icon) : string.Empty;
			this.m_DropItemPaths.Add(path);
			cardPath.Add(path);
		}
		foreach (var weapon in this.m_Result.retRewards.drops.getWeapons)
		{
			var wl = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(s => s.uwId == weapon);
			var w = wl.Count() > 0 ? wl.First() : null;
			var path = w != null ? w.GetImagePath() : string.Empty;
			this.m_DropItemPaths.Add(path);
			weaponPath.Add(path);
		}
		foreach (var item in this.m_Result.retRewards.drops.getItems)
		{
			var path = ItemModel.GetImagePath(item);
			this.m_DropItemPaths.Add(path);
			itemPath.Add(path);
		}
		foreach (var c in this.m_TextureCards.Select((v, i) => new { v, i }))
		{
			// Frames whose index falls after the distinct card icons and before the end of the
			// distinct weapon icons get a height of two thirds of their width. Example: two card
			// icons and one weapon icon resize frame 2 only, and a width of 150 gives a height of
			// 100 in integer math.
			if (cardPath.Distinct().Count() <= c.i && c.i < cardPath.Distinct().Count() + weaponPath.Distinct().Count())
			{
				c.v.height = c.v.width * 2/3;
			}
		}

		// 配置アイテムなし
		this.m_LabelCardNothing.gameObject.SetActive(false);

		// サブミッションの設定
		var subMissions = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions;
		// Stars for sub-missions already cleared before this run show immediately, and
		// StartStarEffectImpl animates only the newly cleared ones. These lists are indexed into
		// SubMissions, so they must not be longer than it.
		this.m_SpriteStars.Select((v, i) => new { v, i }).ToList().ForEach(c =>
		{
			c.v.gameObject.SetActive(subMissions[c.i].IsCleared);
		});
		this.m_SpriteStarsShines.Select((v, i) => new { v, i }).ToList().ForEach(c =>
		{
			c.v.gameObject.SetActive(subMissions[c.i].IsCleared);
		});
		this.m_LabelStars.Select((v, i) => new { v, i }).ToList().ForEach(c =>
		{
			c.v.text = subMissions[c.i].name;
		});
	}

	/// <summary>
	/// 経験値演出
	/// </summary>
	private void StartExpEffect(float start, float end)
	{
		// The duration is a share of 2 s in proportion to this segment's part of the total gain.
		// Example: exp 100 to 400 with the level cap at 250 gives 2 × 150 / 300 = 1 s for the
		// first segment. No gain gives 0, which is raised to the 0.01 s minimum so the tween still
		// completes.
		var over = end - start;
		var all = this.m_Result.userStatus.after.exp - this.m_Result.userStatus.before.exp;
		var time = all > 0.0f ? 2.0f * over / all : 0.0f;

		var itweenonupdate = new System.Action<float>(OnUpdateExpEffect);
		var itweenoncomplte = new System.Action(OnCompleteExpEffect);

		// The tween name exp is what Skip stops in the Exp state.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"name", "exp",
			"from", start, "to", end,
			"time", Mathf.Max(time, 0.01f),
			"onupdate", itweenonupdate, "oncomplete", itweenoncomplte
		));
	}

	private void OnUpdateExpEffect(float val)
	{
		// Redraws exp, remaining exp, bar and level for m_NowLevel. The gain labels appear, and
		// the main labels take their colour, only once the gain is positive.
		this.m_NowExp = val;
		// 経験値のテキスト
		this.m_LabelExp.text = this.m_NowExp.ToString("#,0");
		// 次の経験値のテキスト
		this.m_LabelExpAt.text = (GetExpMax(this.m_NowLevel) - this.m_NowExp).ToString("#,0");

		this.m_SliderExp.value = GetExpSliderValue(this.m_NowLevel, this.m_NowExp);

		// 増加分
		var ee = (int)this.m_NowExp - this.m_Result.userStatus.before.exp;
		if (ee > 0)
		{
			this.m_LabelExpAdd.text = string.Format("(↑{0:#,0})", ee);
			this.m_LabelExp.color = this.m_LabelExpAdd.color;
		}

		// レベル
		this.m_LabelLevel.text = this.m_NowLevel.ToString();
		// 増加分
		var el = this.m_NowLevel - this.m_Result.userStatus.before.level;
		if (el > 0)
		{
			this.m_LabelLevelAdd.text = string.Format("(↑{0:#,0})", el);
			this.m_LabelLevel.color = this.m_LabelLevelAdd.color;
		}

		// カウント
		this.m_CountSE++;
		if ((this.m_CountSE % 2) == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		}
	}

	/// <summary>
	/// 経験値演出完了
	/// </summary>
	private void OnCompleteExpEffect()
	{
		// At the cap of a level below the final one, the display snaps to a full bar, m_NowLevel
		// moves up and a rank-up popup opens. Closing the popup starts the next segment from the
		// current exp. Otherwise the labels are set to the final values and Exp moves to Love.
		Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		// レベルが上がっていたら再度経験値更新
		if (this.m_NowLevel < this.m_Result.userStatus.after.level)
		{
			this.m_LabelLevel.text = this.m_NowLevel.ToString();	// 一瞬最大経験値に合わせてから演出させる
			this.m_LabelExp.text = GetExpMax(this.m_NowLevel).ToString("#,0");
			this.m_LabelExpAt.text = "0";
			this.m_SliderExp.value = 1.0f;
			this.m_NowLevel++;

			var obj = Instantiate(Resources.Load("UI/Prefabs/UI_RankUp")) as GameObject;
			var rankup = obj.GetComponent<UI_RankUp>();
			rankup.transform.parent = this.transform;
			rankup.transform.localPosition = Vector3.zero;
			rankup.transform.localScale = Vector3.one;
			rankup.Open(string.Empty, this.m_Result.openBuildList);
			rankup.m_OnComplete = () =>
			{
				Destroy(rankup.gameObject);
				// Resetting the count means taps made before the popup no longer auto-skip the
				// remaining segments.
				ResetSkip();
				// Example: going from level 3 to 5 plays three segments: up to the cap of 3, up to
				// the cap of 4, then to the final exp.
				this.StartExpEffect(this.m_NowExp, Mathf.Min(this.m_Result.userStatus.after.exp, GetExpMax(this.m_NowLevel)));
			};
		}
		else
		{
			this.m_LabelLevel.text = this.m_Result.userStatus.after.level.ToString();
			// 経験値のテキスト確定
			this.m_LabelExp.text = this.m_Result.userStatus.after.exp.ToString("#,0");
			// 次の経験値のテキスト確定
			this.m_LabelExpAt.text = (GetExpMax(this.m_Result.userStatus.after.level) - this.m_Result.userStatus.after.exp).ToString("#,0");
			this.m_SliderExp.value = GetExpSliderValue(this.m_Result.userStatus.after.level, this.m_Result.userStatus.after.exp);
			iTween.StopByName(this.gameObject, "se");
			// 経験値次へ
			this.m_State = (UI_Result.State)((int)this.m_State + 1);
		}
	}

	/// <summary>
	/// 与えられたLvを元に最大経験値を算出
	/// </summary>
	private int GetExpMax(int level)
	{
		// Returns expNext for the level. With no entry the cap is int.MaxValue, so the tween runs
		// straight to the final exp.
		var infoList = this.m_Result.userStatus.expInfos.Where(i => i.level == level);
		if (infoList.Count() <= 0)
		{
			return int.MaxValue;
		}
		return infoList.FirstOrDefault().expNext;
	}

	/// <summary>
	/// 与えられたLvを元に最小経験値を算出
	/// </summary>
	private int GetExpMin(int level)
	{
		// Returns expPrev for the level, or 0 without an entry, which gives the slider's lower
		// bound.
		var infoList = this.m_Result.userStatus.expInfos.Where(i => i.level == level);
		if (infoList.Count() <= 0)
		{
			return 0;
		}
		return infoList.FirstOrDefault().expPrev;
	}

	private float GetExpSliderValue(int level, float exp)
	{
		var end = GetExpMax(level);
		var start = GetExpMin(level);
		// Fraction of the level's range already filled. It uses GetExpMax as the top and GetExpMin
		// as the bottom.
		return (exp - start) / (end - start);
	}

	/// <summary>
	/// Bp演出
	/// </summary>
	private void StartBpEffect(float start, float end)
	{
		// Uses the same proportional 2 s timing as the exp tween, applied to the BP gain. The
		// next-class label is refreshed to the current class cap for each segment.
		var over = end - start;
		var all = this.m_Result.userStatus.after.bp - this.m_Result.userStatus.before.bp;
		var time = all > 0.0f ? 2.0f * over / all : 0.0f;
		this.m_LabelNextClassBp.text = GetBpMax(this.m_NowBpLevel).ToString("#,0");

		var itweenonupdate = new System.Action<float>(OnUpdateBpEffect);
		var itweenoncomplte = new System.Action(OnCompleteBpEffect);

		iTween.ValueTo(this.gameObject, iTween.Hash(
			"name", "bp",
			"from", start, "to", end,
			"time", Mathf.Max(time, 0.01f),
			"onupdate", itweenonupdate, "oncomplete", itweenoncomplte
		));
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void OnUpdateBpEffect(float val)
	{
		// Mirrors OnUpdateExpEffect for battle points. The total, slider and class name follow
		// m_NowBpLevel, and the gain label updates only while the gain is positive.
		this.m_NowBp = val;
		// BPのテキスト
		this.m_LabelTotalBp.text = this.m_NowBp.ToString("#,0");
		this.m_SliderTotalBp.value = GetBpSliderValue(this.m_NowBpLevel, this.m_NowBp);

		// 増加分
		var eb = (int)this.m_NowBp - this.m_Result.userStatus.before.bp;
		if (eb > 0)
		{
			this.m_LabelBp.text = eb.ToString("#,0");
		}

		// レベル
		this.m_LabelBpClass.text = GetBpName(this.m_NowBpLevel);

		// カウント
		this.m_CountSE++;
		if ((this.m_CountSE % 2) == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		}
	}

	/// <summary>
	/// 完了
	/// </summary>
	private void OnCompleteBpEffect()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		// 階級が上がっていたら再度BP更新
		if (this.m_NowBpLevel < this.m_Result.userStatus.after.bpLevel)
		{
			// Unlike the exp chain, the bar is not snapped to full and the skip count is not reset
			// before the class-up popup. Closing the popup starts the next class segment.
			this.m_NowBpLevel++;

			var obj = Instantiate(Resources.Load("UI/Prefabs/UI_ClassUp")) as GameObject;
			var classup = obj.GetComponent<UI_ClassUp>();
			classup.transform.parent = this.transform;
			classup.transform.localPosition = Vector3.zero;
			classup.transform.localScale = Vector3.one;
			classup.Open();
			classup.m_OnComplete = () =>
			{
				Destroy(classup.gameObject);
				{
					this.StartBpEffect(this.m_NowBp, Mathf.Min(this.m_Result.userStatus.after.bp, GetBpMax(this.m_NowBpLevel)));
				}
			};
		}
		else
		{
			// At the final class, Star moves to Exp, because co-op runs the BP tween in place of
			// the star phase.
			iTween.StopByName(this.gameObject, "se");
			this.m_State = (UI_Result.State)((int)this.m_State + 1);
		}
	}

	/// <summary>
	/// 与えられた階級を元に最大BPを算出
	/// </summary>
	private int GetBpMax(int bpLevel)
	{
		// The BP helpers use the same table lookups as the exp helpers, keyed by bpLevel: cap
		// int.MaxValue, floor 0 and an empty name when no entry matches.
		var infoList = this.m_Result.userStatus.bpInfos.Where(i => i.bpLevel == bpLevel);
		if (infoList.Count() <= 0)
		{
			return int.MaxValue;
		}
		return infoList.FirstOrDefault().bpNext;
	}

	/// <summary>
	/// 与えられた階級を元に最小BPを算出
	/// </summary>
	private int GetBpMin(int bpLevel)
	{
		var infoList = this.m_Result.userStatus.bpInfos.Where(i => i.bpLevel == bpLevel);
		if (infoList.Count() <= 0)
		{
			return 0;
		}
		return infoList.FirstOrDefault().bpPrev;
	}

	/// <summary>
	/// 与えられた階級を元に階級名を取得
	/// </summary>
	private string GetBpName(int bpLevel)
	{
		var infoList = this.m_Result.userStatus.bpInfos.Where(i => i.bpLevel == bpLevel);
		if (infoList.Count() <= 0)
		{
			return string.Empty;
		}
		return infoList.FirstOrDefault().bpName;
	}

	/// <summary>
	/// 与えられた階級とBPを元にスライダー値を算出
	/// </summary>
	private float GetBpSliderValue(int bpLeve, float bp)
	{
		var end = GetBpMax(bpLeve);
		var start = GetBpMin(bpLeve);
		// Slider fraction within the class range, computed the same way as for exp.
		return (bp - start) / (end - start);
	}

	/// <summary>
	/// 星演出
	/// </summary>
	private void StartStarEffect()
	{
		StartCoroutine(StartStarEffectImpl());
	}
	private IEnumerator StartStarEffectImpl()
	{
		// count holds the stars still animating. StarEffect increments it first, so the nth star
		// starts after 0.2 s × n.
		int count = 0;
		var StarEffect = new System.Action<int>((starIndex) =>
		{
			count++;
			var starTime = 0.2f;
			var CompleteStarSlideIn = new System.Action(() =>
			{
				this.m_SpriteStarsShines[starIndex].gameObject.SetActive(true);
				count--;
			});
			var start = new System.Action(() =>
			{
				this.m_SpriteStars[starIndex].gameObject.SetActive(true);
				// The star starts at ten times its size. Over 0.2 s it shrinks to normal size,
				// moves to its place and turns two full turns back to 0 degrees. The shine appears
				// and count drops when the spin ends.
				this.m_SpriteStars[starIndex].transform.localScale = Vector3.one * 10.0f;
				iTween.ScaleTo(this.m_SpriteStars[starIndex].gameObject,
					iTween.Hash(
						"scale", Vector3.one, "time", starTime, "islocal", true,
						"easetype", iTween.EaseType.linear
					));

				// 移動開始座標からずらして移動
				var sp = this.m_SpriteStars[starIndex].gameObject.transform.position;
				// Only x and y are zeroed and z is kept, so the star flies in from the world
				// origin's x and y.
				sp.x = 0.0f;
				sp.y = 0.0f;
				iTween.MoveFrom(this.m_SpriteStars[starIndex].gameObject,
					iTween.Hash(
						"position", sp, "time", starTime, "islocal", false,
						"easetype", iTween.EaseType.linear
					));
				iTween.ValueTo(this.m_SpriteStars[starIndex].gameObject,
					iTween.Hash(
						"from", 360.0f * 2, "to", 0.0f, "time", starTime,
						"islocal", true,
						"easetype", iTween.EaseType.linear,
						"onupdate", new System.Action<float>((float r) =>
						{
							this.m_SpriteStars[starIndex].gameObject.transform.rotation = Quaternion.Euler(0.0f, 0.0f, r);
						}),	// 回る
						"oncomplete", CompleteStarSlideIn
					));
				Singleton<SoundManager>.I.Play(SoundManager.SE.result_star, false, 0.0f);
			});
			// The delay tween is named star, which is the name Skip completes in the Star state.
			iTween.ValueTo(this.gameObject,
				iTween.Hash(
					"name", "star",
					"from", 0, "to", 1,
					"time", starTime, "delay",  starTime * count,
					"onupdate", string.Empty,
					"oncomplete", start
				));
		});
		// An id of 0 or more marks a sub-mission cleared in this run. Stars already lit before
		// this run are not replayed.
		if (this.m_Result.retRewards.subMissionRewards.clearIds.idx1.id >= 0)
		{
			// まだクリアしていないものだけ演出
			if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared)
			{
				StarEffect(0);
			}
		}
		if (this.m_Result.retRewards.subMissionRewards.clearIds.idx2.id >= 0)
		{
			// まだクリアしていないものだけ演出
			if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared)
			{
				StarEffect(1);
			}
		}
		if (this.m_Result.retRewards.subMissionRewards.clearIds.idx3.id >= 0)
		{
			// まだクリアしていないものだけ演出
			if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared)
			{
				StarEffect(2);
			}
		}
		while (0 < count) { yield return new WaitForEndOfFrame(); }

		// The all-clear bonus plays only when the three were not all cleared before and all three
		// report cleared now. The three stars get effects one after another, 0.1 s apart.
		var beforeAllCleared = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared &&
			Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared &&
			Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared;
		var afterAllCleared = this.m_Result.retRewards.subMissionRewards.clearIds.idx1.id >= 0 &&
			this.m_Result.retRewards.subMissionRewards.clearIds.idx2.id >= 0 &&
			this.m_Result.retRewards.subMissionRewards.clearIds.idx3.id >= 0;
		if (!beforeAllCleared && afterAllCleared)
		{
			//オールクリアボーナスエフェクト
			const float COUNT_DELAY = 0.1f;
			for(var starIndex = 0; starIndex < 3; ++starIndex)
			{
				var starTrans = this.m_SpriteStars[starIndex].transform;
				var ef = Singleton<EffectManager>.I.Create(287, starTrans);
				if(ef != null)
				{
					ef.Parent = starTrans;
					ef.LocalPosition = Vector3.zero;
					ef.LocalScale = Vector3.one;
				}
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
				yield return new WaitForSeconds(COUNT_DELAY);
			}
			// Both branches end the Star phase by moving the state one step on.
			this.m_State = (UI_Result.State)((int)this.m_State + 1);
		}
		else
		{
			this.m_State = (UI_Result.State)((int)this.m_State + 1);
		}
	}

	/// <summary>
	/// Loveの演出
	/// </summary>
	private void StartLoveEffect()
	{
		StartCoroutine(StartLoveEffectImpl());
	}
	private IEnumerator StartLoveEffectImpl()
	{
		// All four slots slide in from 640 to the right, empty slots included, staggered 0.1 s
		// apart by count. complete restores each slot's start position.
		var count = 0;
		var StarEffect = new System.Action<int>((itemIndex) =>
		{
			count++;
			var starTime = 0.1f;
			var slideTime = 0.25f;
			// スライド
			var listItem = this.m_ResultLoveListItems[itemIndex];
			listItem.gameObject.SetActive(true);
			var ep = listItem.transform.localPosition + Vector3.right * 640;
			var sp = listItem.transform.localPosition;

			var complete = new System.Action(() =>
			{
				count--;
				listItem.transform.localPosition = sp;
			});
			var onstart = new System.Action(() =>
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, false, 0.0f);
			});
			iTween.MoveFrom(listItem.gameObject, iTween.Hash(
				"name", "loveslidein",
				"position", ep, "time", slideTime, "delay", starTime * count,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"onstart", onstart,
				"oncomplete", complete
			));
		});
		// ストック分を表示
		for (var itemIndex = 0; itemIndex < 4; ++itemIndex)
		{
			StarEffect(itemIndex);
		}

		this.SkipAuto();
		// After the slides, each slot holding a card runs its own Open animation, and the
		// coroutine waits until all of them have called back.
		while (0 < count) { yield return new WaitForEndOfFrame(); }
		{
			var listItems = this.m_ResultLoveListItems;
			var yet = 0;
			var cardName = string.Empty;
			foreach (var a in listItems)
			{
				if (!a.IsSetCard())
				{
					continue;
				}
				++yet;
				// The names of cards whose affection level rose are collected into one combined
				// dialog.
				if (a.m_UserCard.after.loveLevel > a.m_UserCard.before.loveLevel)
				{
					cardName += string.Format("『{0}』\n", a.m_Card.name);
				}
				a.Open(() =>
				{
					yet--;
				});
			}

			this.SkipAuto();

			while (yet > 0)
			{
				yield return new WaitForEndOfFrame();
			}
			
			if (!string.IsNullOrEmpty(cardName))
			{
				var com = cardName
					+ "との親密度が深まりました\n\n";
				// The closing line depends on whether the town is unlocked in the tutorial.
				if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown())
				{
					com += "タウンに行って話しかけてみましょう！";
				}
				else
				{
					com += "チュートリアルを\n全てクリアすると、話しかけて\nイベントを進める事が出来ます。";
				}

				var isAnser = false;
				// The dialog blocks the phase, and Love moves to Gold only after it is answered.
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup_love, false);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, com, ret =>
					{
						isAnser = true;
					});
				while (!isAnser)
				{
					yield return new WaitForEndOfFrame();
				}
			}
		}

		// 次へ
		this.m_State = (UI_Result.State)((int)this.m_State + 1);
	}

	/// <summary>
	/// ヘルパーフォロー
	/// </summary>
	/// <param name="onComplete"></param>
	public void HelperFollowProc(System.Action onComplete)
	{
		// Offers to follow the helper only in solo play, when the helper's adventureFlag is set
		// and the helper is not one of the quest's own npc entries. Every path ends in onComplete,
		// after a confirmation dialog when the follow succeeds.
		var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// An IndexOf of 0 or more means the helper object is in the quest's npc list.
		var isQuestMember = 0 <= Singleton<GlobalDataManager>.I.m_CurrentQuest.npc.IndexOf(Singleton<GlobalDataManager>.I.m_HelperInfo);
		if (Singleton<GlobalDataManager>.I.m_HelperInfo.adventureFlag && !isQuestMember && !isCoop)
		{
			var text = string.Format("助けてくれた\n{0}\nをフォローしますか？", Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.name);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, text, sel =>
			{
				if (sel == Dialog.Result.Yes)
				{
					this.RequestFriendFollow(success =>
					{
						if (success)
						{
							var t = string.Format("{0}\nをフォローしました", Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.name);
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, t, s => onComplete());
						}
						else
						{
							onComplete();
						}
					});
				}
				else
				{
					onComplete();
				}
			});
		}
		else
		{
			onComplete();
		}
	}

	/// <summary>
	/// 報酬のまとめ
	/// </summary>
	/// <param name="onComplete"></param>
	private void AllRewardProc(System.Action onComplete)
	{
		var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// The reward dialog is lowered by 125, and by 265 more in co-op.
		if (!isCoop)
		{
			this.m_ResultRewardDialog.transform.localPosition += Vector3.down * 125;
		}
		else
		{
			this.m_ResultRewardDialog.transform.localPosition += Vector3.down * (125 + 265);
		}
		// The second callback slides the player and Won windows 800 to the left and hides the
		// boost logo. The third, onComplete, leads to Close.
		this.m_ResultRewardDialog.Open(this.m_Result.retRewards,
			() =>
			{
				// 演出開始
				this.m_PlaceLogoItemBoost.gameObject.SetActive(false);
				var sp = 0.25f;
				iTween.MoveTo(this.m_WindowPlayer.gameObject, iTween.Hash(
					"position", this.m_WindowPlayer.transform.localPosition + Vector3.left * 800, "time", sp, "islocal", true
				));
				iTween.MoveTo(this.m_WindowWon.gameObject, iTween.Hash(
					"position", this.m_WindowWon.transform.localPosition + Vector3.left * 800, "time", sp, "islocal", true
				));
			}, onComplete);
	}

	/// <summary>
	/// フォロー要求送信
	/// </summary>
	private void RequestFriendFollow(System.Action<bool> onComplete)
	{
		// FrontalCollider stays on for the whole request, retries included. It is turned off
		// before onComplete in each outcome that does not retry.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		var param = new FriendFollowSendParam();
		param.friendUserId = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;

		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(FriendFollowModel.URL, param, ret =>
		{
			switch (ret.Error)
			{
				case App.Network.Error.None:
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					onComplete(true);
					break;
				}
				// Follow-limit errors show an OK dialog and report failure, so the caller
				// continues without the confirmation dialog.
				case App.Network.Error.ERR_FRIEND_FOLLOW_MAX:
				case App.Network.Error.ERR_FRIEND_FOLLOWER_MAX:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, sel =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete(false);
					});
					break;
				}
				default: // 通信失敗もろもろ
				{
					// Any other error asks whether to retry. Yes repeats the request, and no
					// leaves for the Fatal scene without calling onComplete.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
					{
						if (sel == Dialog.Result.Yes)
						{
							this.RequestFriendFollow(onComplete);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}
		},
		string.Empty);
	}
	//
	// Callbacks
	//
	 
	private void Skip()
	{
		Debug.Log("Skip:" + this.m_State);
		// Each state completes its own named tweens. States without a case, such as Wait and
		// Complete, ignore the tap.
		switch (this.m_State)
		{
		case UI_Result.State.Chara:
			// キャラの演出を強制終了させる
			foreach (var item in this.m_ResultCharaListItems)
			{
				item.Skip();
			}
			break;
		case UI_Result.State.Exp:
			iTween.StopAndCompleteByName(this.gameObject, "exp");
			break;
		case UI_Result.State.Gold:
			iTween.StopAndCompleteByName(this.m_PlaceGold.gameObject, "gold_slidein");
			iTween.StopAndCompleteByName(this.gameObject, "gold");
			break;
		case UI_Result.State.Soul:
			iTween.StopAndCompleteByName(this.m_PlaceSoul.gameObject, "soul_slidein");
			iTween.StopAndCompleteByName(this.gameObject, "soul");
			break;
		case UI_Result.State.Drop:
			iTween.StopAndCompleteByName(this.gameObject, "drop");
			break;
		case UI_Result.State.Star:
			iTween.StopAndCompleteByName(this.gameObject, "star");
			break;
		// Love completes every slide first and then calls each item's Skip as well.
		case UI_Result.State.Love:
			foreach (var item in this.m_ResultLoveListItems)
			{
				iTween.StopAndCompleteByName(item.gameObject, "loveslidein");
				item.Skip();
			}
			break;
		}
	}

	private void SkipAuto()
	{
		if (this.IsSkipAll())
		{
			this.Skip();
		}
	}

	private void ResetSkip()
	{
		this.m_SkipCount = 0;
	}

	/// <summary>
	/// スキップボタンを押したカウント
	/// </summary>
	private bool IsSkipAll()
	{
		// True from the second background tap on. Example: one tap skips only the current phase,
		// and a second makes every later SkipAuto skip too, until ResetSkip.
		return this.m_SkipCount > 1;
	}

	private void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by GameObject name, so renaming one in the scene changes which
		// case runs.
		switch (buttonObj.name)
		{
		case "Button (BG)":
			this.m_SkipCount++;
			this.Skip();
			break;
		// From the initial Chara state, this press steps the state to Wait.
		case "Button Chara Next":
			// キャラの演出次へ
			this.m_State = (UI_Result.State)((int)this.m_State + 1);
			break;
		case "Button Player Next":
		default:
			// Any other name, the player-next button included, disables the button at once, so the
			// follow, reward and Close chain runs only once.
			this.m_ButtonPlayerNext.isEnabled = this.m_ButtonPlayerNext.collider.enabled = false;
			iTween.ScaleTo(this.m_ButtonPlayerNextObject, iTween.Hash(
				"scale", Vector3.zero, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeInSine));

			this.HelperFollowProc(() =>
			{
				// 条件を満たしたら報酬のまとめ～閉じるまで
				this.AllRewardProc(() =>
				{
					this.Close();
				});
			});
			break;
		}
	}
}
