/*
 * Runs the shop screen for jewel-paid random draws of characters or weapons. Open loads both
 * background prefabs, fetches the character offers and builds that list; a switch button rebuilds
 * the panel for the other kind. Every draw follows the same chain: a local jewel check, a cost
 * dialog, a server request that writes the result into the global player data, a coroutine reveal,
 * then a result page. From the result page the player can draw again or go back, which refetches
 * the offers. m_state, the skip flags and the Destroy-and-null effect fields are shared by these
 * coroutines and must be reset in the order shown.
 */
using UnityEngine;
using App.Network;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャ画面
/// </summary>
public class UI_Gacha : UIController {

	#region define

	/// <summary>
	/// Serializable so Unity can show and assign its label references in the inspector; nothing
	/// else in this class reads it.
	/// </summary>
	[Serializable]
	public class CharacterInfo
	{
		public GameObject obj;
		public UILabel    name;
		public UILabel    hp;
		public UILabel    sp;
		public UILabel    atk;
		public UILabel    def;
		public UILabel    hit;
		public UILabel    agi;
		public UILabel    cost;
	}

	/// <summary>
	/// Says which reveal is running: None while the top list is shown, and CharacterGacha or
	/// WeaponGacha once a reveal coroutine starts. OnButton uses it to route the result-back and
	/// skip taps.
	/// </summary>
	public enum State
	{
		None,
		CharacterGacha,
		WeaponGacha
	}

	#endregion

	#region field

	//キャラガチャベース
	private const string m_pathGachaBG = "OutGame/CharacterGacha/Prefabs/CharaGacha_BG.prefab";

	//武器ガチャベース
	private const string m_pathGachaWeaponBG = "OutGame/WeaponGacha/Prefabs/bukigachaBG.prefab";

	// 選択されているガチャマスタコア
	public GachaMaster CurrentGachaMaster { get; private set; }

	[SerializeField] private GameObject   m_PageTop;
	[SerializeField] private GameObject   m_PageActing;
	[SerializeField] private UIPanel      m_PanelGacha;
	[SerializeField] private UILabel      m_LabelNotFound;
	[SerializeField] private UIButton     m_ButtonGachaChara;
	[SerializeField] private UISprite     m_SpriteGachaChara;
	[SerializeField] private UIButton     m_ButtonGachaWeapon;
	[SerializeField] private UISprite     m_SpriteGachaWeapon;
	[SerializeField] private UIButton     m_ButtonCrystal;

	// バナー画像
	public UITexture eventBanner;

	/// <summary>
	/// Every row instantiated under m_PanelGacha (banners, offers, terms). Both top-page builders
	/// destroy and clear these rows before laying out new ones, and the tutorials read index 0 as
	/// the first row.
	/// </summary>
	private List<GameObject>  m_ObjectListItems = new List<GameObject>();

	/// <summary>
	/// Set back to None by both top-page builders. OpenGachaEffectPage_Impl plays the zoom only in
	/// None, so a repeat draw from the result page, where the state is still CharacterGacha, skips
	/// the zoom.
	/// </summary>
	private State             m_state;

	// キャラガチャ専用
	private GameObject        m_ObjGachaEffectRarity;
	/// <summary>
	/// Court colour textures handed to the cut-02 event by rarity. They are nulled and reloaded on
	/// every character reveal.
	/// </summary>
	private Texture           m_TextureGachaRaritySilver;
	private Texture           m_TextureGachaRarityGold;
	/// <summary>
	/// Set by a tap on the acting page while the character reveal runs. It breaks the cut-01 and
	/// cut-02 wait loops and adds a fade. Cut 03 always plays to its end.
	/// </summary>
	private bool              m_bSkipChara;
	/// <summary>
	/// True only after cut 03's animation finishes. Until then a tap only sets m_bSkipChara, so a
	/// second tap is needed to open the result page.
	/// </summary>
	private bool              m_bEndCharaGachaEffect;
	private bool              m_bNewChara;

	/// <summary>
	/// Owned by this screen and created once in LoadResources. Top and result pages toggle its
	/// active state instead of recreating it.
	/// </summary>
	private GameObject        m_ObjGachaBG;
	private Animation         m_AnimGachaBG;
	private GachaInfoModel.Param m_GachaInfo;
	/// <summary>
	/// Last character draw result, written by RequestExeGacha before the reveal and result
	/// coroutines read it.
	/// </summary>
	private GachaExeModel.Param m_GachaResult;
	private GameObject        m_ObjGachaEffectCut01;
	private GameObject        m_ObjGachaEffectCut02;
	private GameObject        m_ObjGachaEffectCut03;
	private GameObject        m_ObjRainbowRune;
	/// <summary>
	/// Two Player copies of the drawn unit, one for cut 02 and one for cut 03. They are destroyed
	/// on each new reveal and on the result page.
	/// </summary>
	private List<Player>      m_Players = new List<Player>();

	// 武器ガチャ専用
	private GameObject        m_ObjGachaWeaponBG;
	private GachaWeaponInfoModel.Param m_GachaWeaponInfo;
	private GachaWeaponExeModel.Param m_GachaWeaponResult;
	private GameObject        m_ObjGachaWeaponEffect;
	private GameObject        m_ObjGachaWeaponEffectRarity;
	/// <summary>
	/// Weapon model instances created for the weapon reveal; the result page destroys and clears
	/// them.
	/// </summary>
	private List<GameObject>  m_Weapons = new List<GameObject>();

	private UI_SimpleTalk     m_SimpleTalk;
	/// <summary>
	/// Tutorial finger object; CreateFinger and DestroyFinger keep at most one alive.
	/// </summary>
	private GameObject        m_Finger;
	/// <summary>
	/// Reassigned for every character offer row that OpenCharaGachaPage builds, so after the loop
	/// it holds the last offer row.
	/// </summary>
	public UI_GachaCharaCrystal uiCharaGacha;
	public GameObject         topButtonRoot;

	// 最後に実行した武器ガチャ
	private GachaWeaponInfoModel.Param.Info lastWeaponGachaInfo;

	#endregion

	#region property

	#endregion

	#region method

	/// <summary>
	/// Holds the banner name of the most recent CRYSTAL offer laid out by OpenCharaGachaPage.
	/// </summary>
	private string bannerImagePath = string.Empty;

	/// <summary>
	/// 破棄時に呼ばれます
	/// </summary>
	void OnDestroy() {

		// キャラガチャ用アセット
		if (m_ObjGachaBG != null)
		{
			// Destroys every object this screen instantiated and nulls its field, so no effect,
			// background or tutorial object outlives the screen.
			Destroy(m_ObjGachaBG);
			m_ObjGachaBG = null;
		}

		// 武器ガチャ用アセット
		if (m_ObjGachaWeaponBG != null)
		{
			Destroy(m_ObjGachaWeaponBG);
			m_ObjGachaWeaponBG = null;
		}

		if (m_ObjGachaEffectCut01 != null)
		{
			Destroy(m_ObjGachaEffectCut01);
			m_ObjGachaEffectCut01 = null;
		}

		if (m_ObjGachaEffectCut02 != null)
		{
			Destroy(m_ObjGachaEffectCut02);
			m_ObjGachaEffectCut02 = null;
		}

		if (m_ObjGachaEffectCut03 != null)
		{
			Destroy(m_ObjGachaEffectCut03);
			m_ObjGachaEffectCut03 = null;
		}

		if (m_ObjGachaEffectRarity != null)
		{
			Destroy(m_ObjGachaEffectRarity);
			m_ObjGachaEffectRarity = null;
		}

		if (m_ObjGachaWeaponEffect != null)
		{
			Destroy(m_ObjGachaWeaponEffect);
			m_ObjGachaWeaponEffect = null;
		}

		if (m_ObjGachaWeaponEffectRarity != null)
		{
			Destroy(m_ObjGachaWeaponEffectRarity);
			m_ObjGachaWeaponEffectRarity = null;
		}

		if (m_ObjRainbowRune != null)
		{
			Destroy(m_ObjRainbowRune);
			m_ObjRainbowRune = null;
		}

		DestroySimpleTalk();
		DestroyFinger();

		// The last character offer row is closed before it is destroyed.
		if( uiCharaGacha != null ){
			uiCharaGacha.Close();
			Destroy( uiCharaGacha.gameObject );
			uiCharaGacha = null;
		}

	}

	/// <summary>
	/// Raises the open event.
	/// </summary>
	public override void Open(System.Action<bool> onComplete) {

		// Resets the global background tint and light direction before any prefab loads, so the
		// background is lit the same way on every entry.
		Shader.SetGlobalColor("_BackGroundMulColor", Color.white);

		List<string> paths = new List<string>();
		// キャラガチャ分
		paths.Add(m_pathGachaBG);
		// 武器ガチャ分
		paths.Add(m_pathGachaWeaponBG);
		
		Singleton<GraphicsManager>.I.lightDirection = new Vector4( -0.5f, -0.1f, -1.0f, 0.0f );

		// Both background prefabs load in one batch. The character page is built only after the
		// load and the offer fetch finish, so the caller's onComplete fires once the page is
		// usable.
		this.LoadResources(paths, onComplete);
	}

	/// <summary>
	/// Loads the resources.
	/// </summary>
	/// <param name="paths">Paths.</param>
	/// <param name="onComplete">On complete.</param>
	private void LoadResources(List<string> paths, System.Action<bool> onComplete = null)
	{
		// A failed load shows a Yes/No dialog. Yes reruns this method with the same paths, and No
		// sends the game to the Fatal scene. onComplete is called without a null check, so callers
		// must pass one.
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (assets) => {
			if (assets.Error != Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error,(sel) => {
					if (sel == Dialog.Result.Yes) {
						this.LoadResources(paths, onComplete);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			// キャラガチャ
			m_ObjGachaBG = Instantiate(assets.results[m_pathGachaBG].asset) as GameObject;
			m_AnimGachaBG = m_ObjGachaBG.GetComponentInChildren<Animation>();

			// 武器ガチャ
			m_ObjGachaWeaponBG = Instantiate(assets.results[m_pathGachaWeaponBG].asset) as GameObject;

			// ガチャラインナップ
			RequestGachaInfo(() => {
				this.OpenCharaGachaPage();
				onComplete(true);
			});

		}, true, false);
	}

	/// <summary>
	/// Resets the scroll view.
	/// </summary>
	private void ResetScrollView()
	{
		// Clears the panel scroll and snaps it back inside bounds, so a rebuilt list starts at its
		// top instead of keeping the old offset.
		Util.ClearPanelScroll(m_PanelGacha, Vector3.zero);
		UIScrollView scrollView = m_PanelGacha.GetComponent<UIScrollView>();
		scrollView.RestrictWithinBounds(true);
		scrollView.ResetPosition();
	}

	/// <summary>
	/// Setups the info.
	/// </summary>
	private void SetupEventBanner()
	{
	}

	/// <summary>
	/// リクエストガチャを実行
	/// </summary>
	/// <param name="onComplete"></param>
	private void RequestExeGacha(GachaExeSendParam sendParam, System.Action<bool> onComplete)
	{
		// Input is blocked for the whole request. On success this method leaves the block on;
		// OpenGachaEffectPage_Impl clears it, so the screen stays locked until the reveal starts.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GachaExeSendParam, GachaExeModel>(GachaExeModel.URL, sendParam, (ret) => {
			switch (ret.Error) {
			case Error.None:
			// This error is handled exactly like success: the result is stored and applied.
			case Error.ERR_CRYSTAL_USED_ERR:
				m_GachaResult = ret.result;
				// 実行結果を反映
				Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaResult.crystal;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaResult.presentNum;
				Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(m_GachaResult.userCards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(m_GachaResult.userWeapons);
				// 所有デッキ全てにユニットを追加
				foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks) {
					// Each returned unit is appended to every deck the player owns, then
					// RefreshDecks rebuilds the derived deck data.
					deck.units.AddRange(m_GachaResult.units);
				}

				// ここで、Player情報の Deckデータも最新化しておく必要がある
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				onComplete(true);
				break;
			// Not enough jewels offers the purchase screen. Whether or not a purchase happens,
			// closing it clears the input block and reports false, so the caller never starts a
			// reveal from this path.
			case Error.ERR_CRYSTAL_NOT_ENOUGH:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "ジュエルが不足しています。購入しますか？",(Dialog.Result s) => {
					if (s == Dialog.Result.Yes) {
						GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
						obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
						obj.transform.localScale = Vector3.one;
						obj.transform.localPosition = Vector3.zero;
						UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
						purchase.m_OnClose = (bool bPurchased) =>
						{
							Destroy(purchase.gameObject);
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							onComplete(false);
						};
					} else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete(false);
					}
				});
				break;
			default:
				// Any other error offers a retry with the same sendParam, including the jewel
				// count read when the draw was first requested. Declining goes to the Fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,(sel) => {
					if (sel == Dialog.Result.Yes) {
						this.RequestExeGacha(sendParam, onComplete);
					} else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		});
	}

	/// <summary>
	/// Requests the gacha weapon info.
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	private void RequestGachaWeaponInfo(System.Action onComplete){
		
		// Blocks input until the offers and their weapon models are loaded. The block is cleared
		// as soon as the offers arrive, before the models finish loading.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GachaWeaponInfoModel>(GachaWeaponInfoModel.URL, (GachaWeaponInfoModel ret) => {
			
			// エラーの場合は復旧不能
			if (ret.Error != Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,(sel) => {
					if (sel == Dialog.Result.Yes) {
						this.RequestGachaWeaponInfo(onComplete);
					}
					else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			m_GachaWeaponInfo = ret.result;
			
			// ロードしていない武器のパスを生成する
			List<string> loadweaponPaths = new List<string>();
			// Collects one model path per distinct weapon advertised by any offer. For example,
			// two offers both showing weapon 7 and one showing weapon 9 give two paths, so each
			// model is loaded once.
			foreach (GachaWeaponInfoModel.Param.Info info in m_GachaWeaponInfo.gachaMasterList) {
				foreach (GachaWeaponInfoModel.Param.Info.WeaponAd ad in info.weaponAds) {
					string pathWeaponModel = WeaponModel.GetModelPath(ad.wId);
					if (loadweaponPaths.Contains(pathWeaponModel)) {
						continue;
					}
					loadweaponPaths.Add(pathWeaponModel);
				}
			}
			LoadWeapons(loadweaponPaths, onComplete);
		});
	}

	/// <summary>
	/// 武器をロードする
	/// </summary>
	/// <param name="loadweaponPaths">Weapon paths.</param>
	/// <param name="onComplete">On complete.</param>
	private void LoadWeapons(List<string> loadweaponPaths, System.Action onComplete = null)
	{
		// Load failures use the same retry-or-Fatal dialog as LoadResources. onComplete is
		// optional here and runs only after every model has loaded.
		Singleton<ResourceManager>.I.LoadAsyncRequest(loadweaponPaths, this, (assets) => {
			if (assets.Error != Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error,(sel) => {
					if (sel == Dialog.Result.Yes) {
						this.LoadWeapons(loadweaponPaths, onComplete);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			
			if (onComplete != null) {
				onComplete();
			}
		}, true, false);
	}

	/// <summary>
	/// リクエストガチャを実行
	/// </summary>
	/// <param name="onComplete"></param>
	private void RequestExeGachaWeapon(GachaWeaponExeSendParam sendParam, System.Action<bool> onComplete)
	{
		// Same flow as RequestExeGacha, but with a single weapon in the result.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GachaWeaponExeSendParam, GachaWeaponExeModel>(GachaWeaponExeModel.URL, sendParam, (ret) => {
			switch (ret.Error) {
			case Error.None:
			case Error.ERR_CRYSTAL_USED_ERR:
				m_GachaWeaponResult = ret.result;
				// 実行結果を反映
				Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaWeaponResult.crystal;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaWeaponResult.presentNum;
				// When presentFlag is set, the weapon is not added to the local stock and the
				// decks are not refreshed; only the jewel and present counts change.
				if( m_GachaWeaponResult.presentFlag == false ){
					Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(m_GachaWeaponResult.weapon);
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				}
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				onComplete(true);
				break;
			// Same purchase offer as the character request: closing the purchase screen always
			// reports false and clears the input block.
			case Error.ERR_CRYSTAL_NOT_ENOUGH:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "ジュエルが不足しています。購入しますか？",(Dialog.Result s) => {
					if (s == Dialog.Result.Yes) {
						GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
						obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
						obj.transform.localScale = Vector3.one;
						obj.transform.localPosition = Vector3.zero;
						UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
						purchase.m_OnClose = (bool bPurchased) =>
						{
							Destroy(purchase.gameObject);
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							onComplete(false);
						};
					} else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete(false);
					}
				});
				break;
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,(sel) => {
					if (sel == Dialog.Result.Yes) {
						this.RequestExeGachaWeapon(sendParam, onComplete);
					} else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		});
	}

	/// <summary>
	/// シンプルコメントを生成
	/// </summary>
	/// <returns>The simple talk.</returns>
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Only one talk exists at a time. Making a new one destroys the previous one, including
		// its pending close callback.
		DestroySimpleTalk();
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		// Kept in m_SimpleTalk so DestroySimpleTalk and OnDestroy can remove it later.
		m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}

	/// <summary>
	/// シンプルコメントを破棄
	/// </summary>
	private void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}

	/// <summary>
	/// 指を生成
	/// </summary>
	/// <returns>The finger.</returns>
	/// <param name="parent">Parent.</param>
	private GameObject CreateFinger(GameObject parent)
	{
		// Any earlier finger is removed first. The new one is centred on the given parent, so it
		// follows that button.
		DestroyFinger();
		m_Finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		m_Finger.transform.parent = parent.transform;
		m_Finger.transform.localScale = Vector3.one;
		m_Finger.transform.localPosition = Vector3.zero;
		return m_Finger;
	}

	/// <summary>
	/// 指を破棄
	/// </summary>
	private void DestroyFinger()
	{
		if (m_Finger != null)
		{
			Destroy(m_Finger);
			m_Finger = null;
		}
	}

	/// <summary>
	/// 新しいガチャユニットが出た場合にチュートリアルを走らせる
	/// </summary>
	private void TutorialGachaCharaTop()
	{
		// During the character draw tutorial, a finger goes on the first list row only if that row
		// is a character offer. When a banner comes first, GetComponent returns null and no finger
		// is shown.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial())
		{
			if (m_ObjectListItems.Count > 0) {
				UI_GachaCharaCrystal item = m_ObjectListItems[0].GetComponent<UI_GachaCharaCrystal>();
				if (item != null) {
					item.CreateFinger();
				}
			}

			// The talk is shown once per saved key. The key is stored only when the talk closes
			// normally, so a talk replaced before it closes is shown again on the next visit.
			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_chara_top"))
			{
				UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo oi = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pi = new UI_SimpleTalk.PageInfo();
				pi.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_CHARA_GACHA_EXEC);
				pi.SetCharacter(10400010);
				oi.m_PageInfos.Add(pi);

				simpleTalk.Open(oi, delegate() {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_chara_top");
					DestroySimpleTalk();
				});
			}
		}

		// During the weapon tutorial, the finger points at the switch-to-weapon button instead;
		// otherwise any finger is removed.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial())
		{
			CreateFinger(m_ButtonGachaWeapon.gameObject);
		}
		else
		{
			DestroyFinger();
		}

		// NEW NPC
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial() &&
			!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_weapon_deck") ){
			UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo oi = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo pi = new UI_SimpleTalk.PageInfo();
			pi.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_GOTO_DECK_1);
			pi.SetCharacter(10400010);
			oi.m_PageInfos.Add(pi);

			simpleTalk.Open(oi, delegate() {
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_weapon_deck");
				DestroySimpleTalk();
			});
		}
	}

	/// <summary>
	/// 新しい武器ガチャユニットが出た場合にチュートリアルを走らせる
	/// </summary>
	private void TutorialGachaWeaponTop()
	{
		// Mirrors TutorialGachaCharaTop for the weapon list: a finger on the first row when it is
		// a weapon offer, plus a one-time talk saved under gacha_weapon_top.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial())
		{
			if (m_ObjectListItems.Count > 0) {
				UI_GachaWeaponCrystal item = m_ObjectListItems[0].GetComponent<UI_GachaWeaponCrystal>();
				if (item != null) {
					item.CreateFinger();
				}
			}

			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_weapon_top"))
			{
				UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo oi = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pi = new UI_SimpleTalk.PageInfo();
				pi.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_WEAPON_GACHA_EXEC);
				pi.SetCharacter(CardModel.Param.NPCIndex.Baron);
				oi.m_PageInfos.Add(pi);

				simpleTalk.Open(oi, delegate()
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_weapon_top");
					DestroySimpleTalk();
				});
			}
		}

		// During the character draw tutorial, the finger points at the switch-to-character button.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial())
		{
			CreateFinger(m_ButtonGachaChara.gameObject);
		}
		else
		{
			DestroyFinger();
		}
	}

	/// <summary>
	/// ボタンが押されたときに呼ばれます.
	/// </summary>
	public void OnButton(GameObject buttonObj) {

		// Taps are routed by the GameObject name of the button, so renaming a button in the scene
		// silently disconnects it.
		switch (buttonObj.name) {
			case "Button Top Back":
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				break;
			case "Button Chara Result Back":
				// Going back from a result refetches the offers for the current kind and rebuilds
				// that top page. In State.None nothing happens.
				switch (m_state) {
					case State.CharacterGacha:
						RequestGachaInfo(()=>{
							OpenCharaGachaPage();
						});
						break;
					case State.WeaponGacha:
						RequestGachaWeaponInfo(()=>{
							this.OpenGachaWeaponTopPage();
						});
						break;
				}
				break;
			case "Button Items":
				// The item shop and purchase screens are parented to the system GUI camera and
				// manage themselves; this screen keeps no reference to them.
				GameObject obj1 = Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
				obj1.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
				obj1.transform.localScale = Vector3.one;
				obj1.transform.localPosition = Vector3.zero;
				break;
			case "Button Purchase":
				GameObject obj2 = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
				obj2.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
				obj2.transform.localScale = Vector3.one;
				obj2.transform.localPosition = Vector3.zero;
				break;
			case "Button Switch Chara Gacha":
				RequestGachaInfo(()=>{
					OpenCharaGachaPage();
				});
                break;
			case "Button Switch Weapon Gacha":
					RequestGachaWeaponInfo(()=>{
						this.OpenGachaWeaponTopPage();
					});
				break;
			// A tap anywhere on the acting page first stops looping sound effects. For characters,
			// the first tap during the reveal only sets the skip flag and a tap after the reveal
			// ends opens the result. For weapons, any tap opens the result at once.
			case "Page Acting":
				Singleton<SoundManager>.I.StopSELoop();
				switch (m_state) {
					case State.CharacterGacha:
						if (m_bEndCharaGachaEffect) {
							this.OpenGachaResultPage();
						} else {
							m_bSkipChara = true;
						}
						break;
					case State.WeaponGacha:
						// 武器に終了演出はない
						this.OpenGachaWeaponResultPage();
						break;
				}
				break;
		}
	}

	/// <summary>
	/// ガチャインフォを取得
	/// </summary>
	/// <param name="onComplete"></param>
	private void RequestGachaInfo(System.Action onComplete){

		// Blocks input until the offers arrive. Every character in the offers is then loaded
		// before onComplete runs, so the page builders can assume the models are present.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GachaInfoModel>(GachaInfoModel.URL, (ret) => {
			
			// エラーの場合は復旧不能
			if (ret.Error != Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,(sel) => {
					if (sel == Dialog.Result.Yes) {
						this.RequestGachaInfo(onComplete);
					} else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			m_GachaInfo = ret.result;

			Singleton<CharacterManager>.I.RequestLoadGachaAllChara(m_GachaInfo, (AssetsModel assets) => {

				onComplete();
			});

		});
	}

	/// <summary>
	/// キャラ召喚ガチャページ
	/// </summary>
	private void OpenCharaGachaPage() {
		// Resets the state so the next draw plays the zoom intro. It also shows both menus, the
		// character background and its loop, and hides the weapon background.
		m_state = State.None;

		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

		Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha, true);

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		m_PageTop.SetActive(true);
		m_PageActing.SetActive(false);
		m_ObjGachaBG.SetActive(true);
		m_AnimGachaBG.Play("loop");
		m_ObjGachaWeaponBG.SetActive(false);

		// Only the button that switches to the other kind stays visible.
		m_ButtonGachaChara.gameObject.SetActive(false);
		m_ButtonGachaWeapon.gameObject.SetActive(true);

		// 初期化
		foreach (GameObject obj in m_ObjectListItems) {
			Destroy(obj);
		}
		m_ObjectListItems.Clear();

		// バナー
		float offset = 0.0f;
		// Only offers with a banner image get a banner row; the texture path is built from the
		// fixed download folder plus bannerImg.
		foreach (GachaMaster info in m_GachaInfo.gachaMasterList) {
			if (string.IsNullOrEmpty(info.bannerImg)) {
				continue;
			}

			GameObject item = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaEventBanner")) as GameObject;
			m_ObjectListItems.Add(item);
			item.transform.parent = m_PanelGacha.transform;
			item.transform.localPosition = new Vector3(0.0f, offset, 0.0f);
			item.transform.localScale = Vector3.one;
			UI_GachaEventBanner itemInfo = item.GetComponent<UI_GachaEventBanner>();
			itemInfo.Setup( "TexturesDL/Gacha/Banner/" + info.bannerImg );
			offset -= itemInfo.Height;
		}

		// 召喚ガチャ
		foreach (GachaMaster info in m_GachaInfo.gachaMasterList) {
			// Only TUTORIAL and CRYSTAL ids become rows; any other id gets no row. The TUTORIAL
			// row is marked free and does not get Setup(info), while the CRYSTAL row is filled
			// from its master.
			switch( info.Id ){
			case GachaMaster.GACHA_INDEX.TUTORIAL:
				GameObject objFreeGacha = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaCrystal")) as GameObject;
				uiCharaGacha = objFreeGacha.GetComponent<UI_GachaCharaCrystal>();
				m_ObjectListItems.Add(objFreeGacha);
				objFreeGacha.transform.parent = m_PanelGacha.transform;
				objFreeGacha.transform.localScale = Vector3.one;
				objFreeGacha.transform.localPosition = new Vector3(0.0f, offset, 0.0f);
				uiCharaGacha.m_GachaMaster = info;
				// Both row kinds call RequestCharaGacha without onComplete, so a declined or
				// failed draw just leaves the list as it is.
				uiCharaGacha.m_OnButton = (UI_GachaCharaCrystal item) =>{
					this.RequestCharaGacha(item.m_GachaMaster);
				};
				uiCharaGacha.SetFreeGacha( true );
				offset -= uiCharaGacha.Height;
				offset -= 30.0f;
				break;
			case GachaMaster.GACHA_INDEX.CRYSTAL:
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaCrystal")) as GameObject;
				uiCharaGacha = obj.GetComponent<UI_GachaCharaCrystal>();
				m_ObjectListItems.Add(obj);
				uiCharaGacha.transform.parent = m_PanelGacha.transform;
				uiCharaGacha.transform.localScale = Vector3.one;
				uiCharaGacha.transform.localPosition = new Vector3(0.0f, offset, 0.0f);

				bannerImagePath = info.bannerImg;
				uiCharaGacha.Setup( info );		// キャラクターガチャの情報入力

				uiCharaGacha.m_OnButton = (UI_GachaCharaCrystal item) =>{
					this.RequestCharaGacha(item.m_GachaMaster);
				};

				offset -= uiCharaGacha.Height;
				offset -= 30.0f;
				break;
			}
		}

		// The row count includes banners, so banners alone are enough to show the terms rows and
		// hide the not-found label.
		if (m_ObjectListItems.Count > 0) {
			GameObject objTerms = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsRune")) as GameObject;
			m_ObjectListItems.Add(objTerms);
			objTerms.transform.parent = m_PanelGacha.transform;
			objTerms.transform.localScale = Vector3.one;
			objTerms.transform.localPosition = new Vector3(0.0f, offset, 0.0f);
			// The terms row's own height plus 30 gives the position of the link row below it.
			offset -= objTerms.GetComponent<UI_GachaTermsRune>().Height;
			offset -= 30.0f;

			GameObject objTermsLink = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsLink")) as GameObject;
			m_ObjectListItems.Add(objTermsLink);
			objTermsLink.transform.parent = m_PanelGacha.transform;
			objTermsLink.transform.localScale = Vector3.one;
			objTermsLink.transform.localPosition = new Vector3(0.0f, offset, 0.0f);

			m_LabelNotFound.gameObject.SetActive(false);
		} else {
			m_LabelNotFound.gameObject.SetActive(true);
		}

		// スクロールのリセット
		this.ResetScrollView();

		// イベントのセットアップ
		this.SetupEventBanner();

		// チュートリアル
		this.TutorialGachaCharaTop();
	}

	/// <summary>
	/// キャラ召喚ガチャをリクエストする
	/// </summary>
	private void RequestCharaGacha(GachaMaster gachaMaster, System.Action<bool> onComplete = null) {
		// ジュエルが足りない
		if (gachaMaster.crystalNum > Singleton<GlobalDataManager>.I.m_Player.status.crystal) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "ジュエルが不足しています。購入しますか？",(Dialog.Result s) => {
				if (s == Dialog.Result.Yes) {
					GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
					obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = Vector3.zero;
					UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
					purchase.m_OnClose = (bool bPurchased) =>
					{
						Destroy(purchase.gameObject);
						if (onComplete != null)
						{
							onComplete(false);
						}
					};
				} else if (onComplete != null) {
					onComplete(false);
				}
			});
			return;
		}
		
		GachaExeSendParam sendParam = new GachaExeSendParam();
		sendParam.id         = gachaMaster.id;
		// The current jewel count is sent with the request. CurrentGachaMaster is set before the
		// player confirms, so it changes even when the draw is later declined.
		sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		CurrentGachaMaster	 = gachaMaster;
		// A cost of zero or less skips the confirm dialog and draws at once; on success the reveal
		// starts before onComplete(true).
		if (0 >= gachaMaster.crystalNum) {
			RequestExeGacha(sendParam,(bool ret) => {
				if (ret) {
					OpenGachaEffectPage();
					if (onComplete != null) {
						onComplete(true);
					}
				} else {
					if (onComplete != null)  {
						onComplete(false);
					}
				}
			});
		} else {
			// GACHA_CONFIRM is formatted with the cost as argument 0 and the current balance as
			// argument 1.
			string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_CONFIRM), gachaMaster.crystalNum, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (Dialog.Result sel) => {
				if (sel == Dialog.Result.Yes) {
					RequestExeGacha(sendParam,(bool ret) => {
						if (ret) {
							OpenGachaEffectPage();
							if (onComplete != null) {
								onComplete(true);
							}
						} else {
							if (onComplete != null)  {
								onComplete(false);
							}
						}
					});
				} else if (onComplete != null) {
					onComplete(false);
				}
			});
		}
	}

	/// <summary>
	/// キャラ召喚ガチャエフェクトページ
	/// </summary>
	private void OpenGachaEffectPage() {
		// Started by name so that the result coroutines can stop it with StopCoroutine using the
		// same string.
		StartCoroutine("OpenGachaEffectPage_Impl");
	}

	/// <summary>
	/// キャラ召喚ガチャエフェクトページ
	/// </summary>
	private IEnumerator OpenGachaEffectPage_Impl() {
		// Clears the menus, the top page and the weapon background, and drops the input block set
		// by RequestExeGacha.
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		
		m_PageTop.SetActive(false);
		
		m_ObjGachaWeaponBG.SetActive(false);
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	
		// The zoom plays only on a draw from the top page. The loop polls each fixed step until
		// the animation ends.
		if (m_state == State.None) {
			m_AnimGachaBG.Play("zoom");
			while (m_AnimGachaBG.isPlaying) {
				yield return new WaitForFixedUpdate();
			}
		}
		
		// A 0.3-second fade to black covers the switch from the background to the cut scenes; the
		// same time is used for every fade in this reveal.
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		
		yield return new WaitForSeconds(time);
		
		// The state changes only after the fade, so a tap during the zoom still routes as a
		// top-page tap.
		m_state = State.CharacterGacha;
		
		m_ObjGachaBG.SetActive(false);

		// キャラガチャ演出パス
		string pathGachaEffectCut01  = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut01.prefab";
		string pathGachaEffectCut02  = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut02.prefab";
		string pathGachaEffectCut03  = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut03.prefab";
		string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
		string pathGachaSilverTexture = "OutGame/CharacterGacha/Texture/courtcol_silver.png";
		string pathGachaGoldTexture = "OutGame/CharacterGacha/Texture/courtcol_gold.png";
		
		List<string> paths = new List<string>();
		paths.Add(pathGachaEffectCut01);
		paths.Add(pathGachaEffectCut02);
		paths.Add(pathGachaEffectCut03);
		paths.Add(pathGachaEffectRarity);
		paths.Add(pathGachaSilverTexture);
		paths.Add(pathGachaGoldTexture);
		
		AssetsModel assets = null;
		
		// Waits for the whole batch. The assets are then read by the same path strings used as
		// keys.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (AssetsModel a) => {
			assets = a;
		}, true, false));
		
		// Effect objects from an earlier reveal are destroyed before new ones are created, so
		// repeat draws do not pile up objects.
		if (m_ObjGachaEffectCut01 != null) {
			Destroy(m_ObjGachaEffectCut01);
		}
		
		if (m_ObjGachaEffectCut02 != null) {
			Destroy(m_ObjGachaEffectCut02);
		}
		
		if (m_ObjGachaEffectCut03 != null) {
			Destroy(m_ObjGachaEffectCut03);
		}
		
		if (m_ObjGachaEffectRarity != null) {
			Destroy(m_ObjGachaEffectRarity);
		}
		
		if (m_ObjRainbowRune != null) {
			Destroy(m_ObjRainbowRune);
			m_ObjRainbowRune = null;
		}
		
		m_TextureGachaRaritySilver = null;
		m_TextureGachaRarityGold = null;
		
		m_ObjGachaEffectCut01 = Instantiate(assets.results[pathGachaEffectCut01].asset) as GameObject;
		// The prefabs must contain children with these exact names; a missing child makes
		// FindChild return null and the .gameObject access throws.
		GameObject objCourtModel01 = m_ObjGachaEffectCut01.transform.FindChild("ply_courtmodel").gameObject;
		
		m_ObjGachaEffectCut02 = Instantiate(assets.results[pathGachaEffectCut02].asset) as GameObject;
		GameObject objCourtModel02 = m_ObjGachaEffectCut02.transform.FindChild("ply_courtmodel").gameObject;
		
		m_ObjGachaEffectCut03 = Instantiate(assets.results[pathGachaEffectCut03].asset) as GameObject;
		Animation camAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_camera").GetComponent<Animation>();
		
		// ロゴ
		m_ObjGachaEffectRarity = Instantiate(assets.results[pathGachaEffectRarity].asset) as GameObject;
		GameObject objLightBack03Star2 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star02").gameObject;
		GameObject objLightBack03Star3 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star03").gameObject;
		GameObject objLightBack03Star4 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star04").gameObject;
		GameObject objRearityStar1     = m_ObjGachaEffectRarity.transform.FindChild("star_01").gameObject;
		GameObject objRearityStar2     = m_ObjGachaEffectRarity.transform.FindChild("star_02").gameObject;
		GameObject objRearityStar3     = m_ObjGachaEffectRarity.transform.FindChild("star_03").gameObject;
		GameObject objRearityStar4     = m_ObjGachaEffectRarity.transform.FindChild("star_04").gameObject;
		GameObject objRearityStar5     = m_ObjGachaEffectRarity.transform.FindChild("star_05").gameObject;
		GameObject objRearityRainbow1  = m_ObjGachaEffectRarity.transform.FindChild("rainbow_lune").gameObject;
		GameObject objRearityRainbow2  = m_ObjGachaEffectRarity.transform.FindChild("rainbow_highlune").gameObject;
		GameObject objRearityRainbow3  = m_ObjGachaEffectRarity.transform.FindChild("raobow_starlune").gameObject;
		GameObject objRearityNew       = m_ObjGachaEffectRarity.transform.FindChild("new").gameObject;
		GameObject objRearityGet       = m_ObjGachaEffectRarity.transform.FindChild("get").gameObject;
		m_TextureGachaRaritySilver = assets.results[pathGachaSilverTexture].asset as Texture;
		m_TextureGachaRarityGold = assets.results[pathGachaGoldTexture].asset as Texture;
		
		// All back lights start hidden; the rarity switch below hands one of them to the cut-03
		// event.
		objLightBack03Star2.gameObject.SetActive(false);
		objLightBack03Star3.gameObject.SetActive(false);
		objLightBack03Star4.gameObject.SetActive(false);
		
		m_ObjGachaEffectCut01.gameObject.SetActive(false);
		m_ObjGachaEffectCut02.gameObject.SetActive(false);
		m_ObjGachaEffectCut03.gameObject.SetActive(false);
		m_ObjGachaEffectRarity.gameObject.SetActive(false);
		
		// プレゼントガチャは紋章だけが返ってくるので同じカードから紋章を作る
		UnitModel.Param unit = null;
		// The unit to show comes from the first returned unit. When there are none, it is searched
		// by the first order's card id in the player's decks. When both lists are empty, the
		// reveal throws and stops.
		if (0 < m_GachaResult.units.Count) {
			unit = m_GachaResult.units[0];
		}
		// 新規カードなしだった場合は新規の紋章が返ってくる、その場合にはorderから情報を取得しユーザが持っている紋章から同一の物を探す
		else if (0 < m_GachaResult.order.Count) {
			foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks) {
				unit = deck.units.Find((UnitModel.Param o) => o.Card.cId == m_GachaResult.order[0].cId);
			}
		} else {
			throw new Exception();
		}

		
		// プレゼントガチャは紋章だけが返ってくるので同じカードから紋章を作る
		List<UnitModel.Param> units = new List<UnitModel.Param>();
		// The loader takes a list, so the single unit is wrapped in one.
		units.Add(unit);
		
		// 今生成されているPlayerを削除
		foreach (Player player in m_Players) {
			Destroy(player.gameObject);
		}
		m_Players.Clear();
		
		int rarity = 0;
		
		// 2人目 アブソーブ
		string animation2Name = Motion.GetAnimationNameByType(
			(int)Motion.AnimType.ABSORB,
			(int)Motion.DefineFile.MotionType.NONE,
			(int)Motion.DefineFile.WeaponAnimType.NONE);
		
		// 3人目 アビリティ
		string animation3SName = String.Empty;
		string animation3LName = String.Empty;
		string animation3CName = String.Empty;
		// With a unit, cut 03 uses the ability motion for that card's motion type and weapon type,
		// and the rarity is the card's. Without one, it uses the generic get motion, the rarity of
		// the first present item, and that item's model as the held object.
		if (0 < m_GachaResult.units.Count) {
			animation3SName = Motion.GetAnimationNameByType(
				(int)Motion.AnimType.ABILITY,
				unit.Card.motionType,
				(int)unit.Weapon.WeaponType) + "_s";
			
			animation3LName = Motion.GetAnimationNameByType(
				(int)Motion.AnimType.ABILITY,
				unit.Card.motionType,
				(int)unit.Weapon.WeaponType) + "_l";

			animation3CName = Motion.GetAnimationNameByType(
				(int)Motion.AnimType.ABILITY,
				unit.Card.motionType,
				(int)unit.Weapon.WeaponType) + "_cam";
			
			rarity = unit.Card.rarity;
		} else {
			animation3SName = Motion.GetAnimationNameByType(
				(int)Motion.AnimType.ANI_GET,
				(int)Motion.DefineFile.MotionType.NONE,
				(int)Motion.DefineFile.WeaponAnimType.NONE) + "_s";
			
			animation3LName = Motion.GetAnimationNameByType(
				(int)Motion.AnimType.ANI_GET,
				(int)Motion.DefineFile.MotionType.NONE,
				(int)Motion.DefineFile.WeaponAnimType.NONE) + "_l";
			
			animation3CName = Motion.GetAnimationNameByType(
				(int)Motion.AnimType.ANI_GET,
				(int)Motion.DefineFile.MotionType.NONE,
				(int)Motion.DefineFile.WeaponAnimType.NONE) + "_cam";
			
			rarity = m_GachaResult.presentItems[0].rar;
			
			// 紋章もロードする
			string runePath = ItemModel.GetModelPath(m_GachaResult.presentItems[0].iId);
			
			List<string> path = new List<string>();
			path.Add(runePath);
			
			// The item model must finish loading before ResourceManager.Load can return it for
			// instancing.
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, null, true, false));
			
			m_ObjRainbowRune = Instantiate(Singleton<ResourceManager>.I.Load(runePath)) as GameObject;
		}
		
		
		// The unit's assets must be loaded before PopOutGameCharacter can build the two Player
		// copies.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnits(units));
		
		Singleton<CharacterManager>.I.Init();
		
		// プレイヤー1
		// 登場
		objCourtModel01.gameObject.AddComponent<GachaCharacterEvent>();
		
		// プレイヤー2 アブソーブ
		Player playerCut02 = Singleton<CharacterManager>.I.PopOutGameCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut02.layer);
		playerCut02.StateContext.SetState(null, true);
		m_Players.Add(playerCut02);
		playerCut02.transform.parent = m_ObjGachaEffectCut02.transform;
		playerCut02.transform.localPosition = Vector3.zero;
		playerCut02.transform.localScale = Vector3.one;
		playerCut02.transform.localRotation = Quaternion.identity;
		
		// The cut-02 event gets the rarity, the court body material and both colour textures, so
		// it can recolour the court for the drawn rarity.
		GachaCharacterEvent event2 = objCourtModel02.gameObject.AddComponent<GachaCharacterEvent>();
		event2.Rarity = rarity;
		event2.RarityMaterial = objCourtModel02.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material;
		event2.SilverTexture = m_TextureGachaRaritySilver;
		event2.GoldTexture = m_TextureGachaRarityGold;
		
		// The absorb clip is added by name, so the later Play(animation2Name) finds it.
		playerCut02.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation2Name), animation2Name);
		playerCut02.gameObject.SetActive(false);
		
		// プレイヤー3 アビリティ
		Player playerCut03 = Singleton<CharacterManager>.I.PopOutGameCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut03.layer);
		playerCut03.StateContext.SetState(null, true);
		m_Players.Add(playerCut03);
		playerCut03.transform.parent = m_ObjGachaEffectCut03.transform;
		playerCut03.transform.localPosition = Vector3.zero;
		playerCut03.transform.localScale = Vector3.one;
		playerCut03.transform.localRotation = Quaternion.identity;
		
		// レインボールーン紋章の場合
		if (null != m_ObjRainbowRune) {
			playerCut03.CleanupWeapon();
			m_ObjRainbowRune.transform.parent = playerCut03.AttachHandR;
			m_ObjRainbowRune.transform.localPosition = Vector3.zero;
			m_ObjRainbowRune.transform.localScale = Vector3.one;
			m_ObjRainbowRune.transform.localRotation = Quaternion.identity;
		}
		
		// The cut-03 event gets the rarity logo and the card id of the shown unit.
		GachaCharacterEvent event3 = playerCut03.gameObject.AddComponent<GachaCharacterEvent>();
		event3.ObjLogo = m_ObjGachaEffectRarity;
		event3.CId = unit.Card.cId;
		
		playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3SName), animation3SName);
		playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3LName), animation3LName);
		playerCut03.gameObject.SetActive(false);
		
		// Every logo variant starts hidden, so exactly one star or rainbow mark is visible after
		// the switch.
		objRearityStar1.SetActive(false);
		objRearityStar2.SetActive(false);
		objRearityStar3.SetActive(false);
		objRearityStar4.SetActive(false);
		objRearityStar5.SetActive(false);
		objRearityRainbow1.SetActive(false);
		objRearityRainbow2.SetActive(false);
		objRearityRainbow3.SetActive(false);
		// Picks the logo and back light from the rarity. For example, rarity 3 with a unit shows
		// star_03 with the new and get marks and the star-03 light, while rarity 3 with an item
		// shows rainbow_highlune with both marks hidden. Rarities 1 and 2 share the star-02 light,
		// and any value outside 1 to 4, including 0, uses the star-5 or starlune mark with the
		// star-04 light.
		switch (rarity) {
		case 1:
			event3.ObjBackLight = objLightBack03Star2;
			if (0 < m_GachaResult.units.Count) {
				objRearityStar1.SetActive(true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow1.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		case 2:
			event3.ObjBackLight = objLightBack03Star2;
			if (0 < m_GachaResult.units.Count) {
				objRearityStar2.SetActive(true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow1.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		case 3:
			event3.ObjBackLight = objLightBack03Star3;
			if (0 < m_GachaResult.units.Count) {
				objRearityStar3.SetActive(true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow2.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		case 4:
			event3.ObjBackLight = objLightBack03Star4;
			if (0 < m_GachaResult.units.Count) {
				objRearityStar4.SetActive(true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow3.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		default:
			event3.ObjBackLight = objLightBack03Star4;
			if (0 < m_GachaResult.units.Count) {
				objRearityStar5.SetActive(true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow3.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		}
		
		// Both flags are reset just before the acting page becomes tappable, so a tap from the
		// previous reveal cannot carry over.
		m_bSkipChara = false;
		m_bEndCharaGachaEffect = false;
		m_PageActing.SetActive(true);
		
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_C, false);
		
		// The cut-01 animation starts 0.225 seconds into the 0.3-second fade-in (0.3 × 0.75), so
		// it is already moving before the screen is fully clear.
		Singleton<TransitionManager>.I.FadeIn(0.0f, time);
		
		yield return new WaitForSeconds(time * 0.75f);
		
		m_ObjGachaEffectCut01.gameObject.SetActive(true);
		playerCut02.gameObject.SetActive(false);
		playerCut03.gameObject.SetActive(false);
		Animation anim01 = m_ObjGachaEffectCut01.GetComponentInChildren<Animation>();
		if (anim01 != null) {
			anim01.Play();
			
			// A skip tap ends this wait early. Cut 02 is then never shown with its Player, and its
			// animation never plays.
			while (anim01.isPlaying && !m_bSkipChara) {
				yield return new WaitForFixedUpdate();
			}
		}
		
		m_ObjGachaEffectCut01.gameObject.SetActive(false);
		m_ObjGachaEffectCut02.gameObject.SetActive(true);
		if (!m_bSkipChara) {
			playerCut02.gameObject.SetActive(true);
			playerCut02.animation.Stop();
			playerCut02.animation.Play(animation2Name);
			
			Animation anim02 = m_ObjGachaEffectCut02.GetComponentInChildren<Animation>();
			if (anim02 != null) {
				anim02.Play();
				
				while (anim02.isPlaying && !m_bSkipChara) {
					yield return new WaitForFixedUpdate();
				}
			}
		}
		
		// フェード
		if (m_bSkipChara) {
			Singleton<TransitionManager>.I.FadeOut(0.0f, time);
			yield return new WaitForSeconds(time);
			Singleton<TransitionManager>.I.FadeIn(0.0f, time);
		}
		
		m_ObjGachaEffectCut01.gameObject.SetActive(false);
		m_ObjGachaEffectCut02.gameObject.SetActive(false);
		m_ObjGachaEffectCut03.gameObject.SetActive(true);
		playerCut02.gameObject.SetActive(false);
		playerCut03.gameObject.SetActive(true);
		playerCut03.animation.Stop();
		// The short ability clip plays first and the long one is cross-faded in after it, while
		// the cut-03 camera plays the clip with the matching _cam suffix.
		playerCut03.animation.Play(animation3SName);
		playerCut03.animation.CrossFadeQueued(animation3LName);
		// When the Player's OnStart callback fires, every material on the held item is switched to
		// the rainbow rune shader; this does nothing when a unit was drawn.
		playerCut03.OnStart = () => {
			if (null != m_ObjRainbowRune) {
				MeshRenderer[] components = m_ObjRainbowRune.GetComponentsInChildren<MeshRenderer>();
				foreach (MeshRenderer mesh in components) {
					foreach (Material material in mesh.materials) {
						material.shader = Shader.Find("Custom/DropItems/RainbowRune");
					}
				}
			}
		};
		
		camAnimaiton03.Stop();
		camAnimaiton03.Play(animation3CName);
		
		Animation anim03 = m_ObjGachaEffectCut03.GetComponentInChildren<Animation>();
		if (anim03 != null) {
			anim03.Play();
			
			// This wait ignores m_bSkipChara, so cut 03 always plays to its end before the result
			// can be opened.
			while (anim03.isPlaying) {
				yield return new WaitForFixedUpdate();
			}
		}
		
		m_bEndCharaGachaEffect = true;
	}

	/// <summary>
	/// キャラ召喚ガチャリザルトページ
	/// </summary>
	private void OpenGachaResultPage() {
		// Started from an IEnumerator and not by name, so it cannot be stopped with StopCoroutine
		// using a string.
		StartCoroutine(OpenGachaResultPage_Impl());
	}

	/// <summary>
	/// キャラ召喚ガチャリザルトページ
	/// </summary>
	private IEnumerator OpenGachaResultPage_Impl() {
		// Input stays blocked through the fade. The result page's callback below acts only while
		// the block is off.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		m_PageActing.SetActive(false);
		
		// 演出終了してすぐに移動
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		
		yield return new WaitForSeconds(time);

		// Stops the reveal coroutine after the fade, then destroys its cuts, logo, Players and
		// weapons and nulls their fields, so OnDestroy and the next reveal find nothing left over.
		StopCoroutine("OpenGachaEffectPage_Impl");
		
		if (m_ObjGachaEffectCut01 != null) {
			Destroy(m_ObjGachaEffectCut01);
			m_ObjGachaEffectCut01 = null;
		}
		
		if (m_ObjGachaEffectCut02 != null) {
			Destroy(m_ObjGachaEffectCut02);
			m_ObjGachaEffectCut02 = null;
		}
		
		if (m_ObjGachaEffectCut03 != null) {
			Destroy(m_ObjGachaEffectCut03);
			m_ObjGachaEffectCut03 = null;
		}
		
		if (m_ObjGachaEffectRarity != null) {
			Destroy(m_ObjGachaEffectRarity);
			m_ObjGachaEffectRarity = null;
		}
		
		foreach (Player player in m_Players) {
			Destroy(player.gameObject);
		}
		
		m_Players.Clear();
		
		foreach (GameObject weapon in m_Weapons) {
			Destroy(weapon.gameObject);
		}
		
		m_Weapons.Clear();
		
		// The character background returns with its loop animation behind the result, while the
		// top menu stays closed.
		m_ObjGachaBG.SetActive(true);
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_AnimGachaBG.Play("loop");
		
		GameObject resultObject = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaResult")) as GameObject;
		resultObject.transform.parent = this.transform;
		resultObject.transform.localPosition = Vector3.zero;
		resultObject.transform.localScale = Vector3.one;
		resultObject.transform.localRotation = Quaternion.identity;
		UI_GachaCharaResult charaResult = resultObject.GetComponent<UI_GachaCharaResult>();
		charaResult.Owner = this;
		charaResult.Open(m_GachaResult, (bool ret) => {
			// The callback works only when the input block is off, and turns it on before doing
			// anything, so a second press while a request runs is ignored.
			if (!Singleton<UIManager>.I.CommonUI.FrontalCollider){
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				
				// A repeat draw uses CurrentGachaMaster. On success the result object
				// is destroyed and the new reveal takes over. In both cases the block is cleared
				// and the jewel label is refreshed with the new balance.
				if (ret) {
					this.RequestCharaGacha( CurrentGachaMaster, (b) =>{
						if (!b) {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						} else {
							Destroy(resultObject);
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						}
						charaResult.RefreshCrystalNum();
					});
				} else {
					// Going back refetches the offers, then destroys the result and rebuilds the
					// character top page.
					this.RequestGachaInfo(() => {
						Destroy(resultObject);
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						this.OpenCharaGachaPage();
					});
				}
			}
		});
	}

	public GachaWeaponInfoModel.Param.Info.GACHA_INDEX LastWeaponGachaId{
		get{
			// Returns TUTORIAL until a weapon offer has been chosen on this screen.
			if( lastWeaponGachaInfo == null ){
				return GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL;
			}
			return lastWeaponGachaInfo.Id;
		}
	}
	

	/// <summary>
	/// 武器ガチャページ
	/// </summary>
	private void OpenGachaWeaponTopPage()
	{
		// Mirror of OpenCharaGachaPage for weapons: the state resets, the weapon background is
		// shown instead of the character one, and only the switch-to-character button is visible.
		m_state = State.None;
		
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha, true);
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		m_PageTop.SetActive(true);
		m_PageActing.SetActive(false);
		
		m_ObjGachaBG.SetActive(false);
		
		m_ObjGachaWeaponBG.SetActive(true);
		m_ButtonGachaWeapon.gameObject.SetActive(false);
		m_ButtonGachaChara.gameObject.SetActive(true);
		
		// 初期化
		foreach (GameObject obj in m_ObjectListItems) {
			Destroy(obj);
		}
		m_ObjectListItems.Clear();
		
		// バナー
		float offset = 0.0f;
		// Banners stack with no gap, exactly as on the character page.
		foreach (GachaWeaponInfoModel.Param.Info info in m_GachaWeaponInfo.gachaMasterList) {
			if (string.IsNullOrEmpty(info.bannerImg)) {
				continue;
			}
			
			GameObject item = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaEventBanner")) as GameObject;
			m_ObjectListItems.Add(item);
			item.transform.parent = m_PanelGacha.transform;
			item.transform.localPosition = new Vector3(0.0f, offset, 0.0f);
			item.transform.localScale = Vector3.one;
			UI_GachaEventBanner itemInfo = item.GetComponent<UI_GachaEventBanner>();
			itemInfo.Setup( "TexturesDL/Gacha/Banner/" + info.bannerImg );
			offset -= itemInfo.Height;
		}
		
		// 武器ガチャ
		foreach (GachaWeaponInfoModel.Param.Info info in m_GachaWeaponInfo.gachaMasterList) {
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaWeaponCrystal")) as GameObject;
			UI_GachaWeaponCrystal item = obj.GetComponent<UI_GachaWeaponCrystal>();
			m_ObjectListItems.Add(obj);
			obj.transform.parent = m_PanelGacha.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0.0f, offset, 0.0f);
			item.Setup(info, (GachaWeaponInfoModel.Param.Info gachaInfo) => {
				this.RequestWeaponGacha(gachaInfo, (bool b) => {
					if (b) {
						this.OpenGachaWeaponEffectPage();
					}
				});
			});
			offset -= item.Height;
			offset -= 30.0f;
		}
		
		// The weapon terms prefab must carry a UI_GachaTermsRune component, because its height is
		// read through that type.
		if (m_ObjectListItems.Count > 0) {
			GameObject objTerms = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsWeapon")) as GameObject;
			m_ObjectListItems.Add(objTerms);
			objTerms.transform.parent = m_PanelGacha.transform;
			objTerms.transform.localScale = Vector3.one;
			objTerms.transform.localPosition = new Vector3(0.0f, offset, 0.0f);
			offset -= objTerms.GetComponent<UI_GachaTermsRune>().Height;
			offset -= 30.0f;
			
			GameObject objTermsLink = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsLink")) as GameObject;
			m_ObjectListItems.Add(objTermsLink);
			objTermsLink.transform.parent = m_PanelGacha.transform;
			objTermsLink.transform.localScale = Vector3.one;
			objTermsLink.transform.localPosition = new Vector3(0.0f, offset, 0.0f);
			
			m_LabelNotFound.gameObject.SetActive(false);
		} else {
			m_LabelNotFound.gameObject.SetActive(true);
		}
		
		// スクロールのリセット
		this.ResetScrollView();
		
		// イベントのセットアップ
		this.SetupEventBanner();
		
		// チュートリアル
		this.TutorialGachaWeaponTop();
	}
	
	// リクエストガチャを実行前のチェック
	private void RequestWeaponGacha(GachaWeaponInfoModel.Param.Info gachaInfo, System.Action<bool> onComplete = null) {
		// ジュエルが足りない
		if (gachaInfo.crystalNum > Singleton<GlobalDataManager>.I.m_Player.status.crystal) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "ジュエルが不足しています。購入しますか？",(Dialog.Result s) => {
				if (s == Dialog.Result.Yes) {
					GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
					obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = Vector3.zero;
					UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
					purchase.m_OnClose = (bool bPurchased) =>
					{
						Destroy(purchase.gameObject);
						if (onComplete != null)
						{
							onComplete(false);
						}
					};
				} else if (onComplete != null) {
					onComplete(false);
				}
			});
			return;
		}
		
		GachaWeaponExeSendParam sendParam = new GachaWeaponExeSendParam();
		// lastWeaponGachaInfo is set before the cost dialog, so a cancelled confirm still changes
		// what LastWeaponGachaId returns and what a later repeat draws.
		sendParam.gId        = gachaInfo.id;
		sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		lastWeaponGachaInfo	 = gachaInfo;
		// A cost of zero or less skips the confirm dialog. Otherwise GACHA_CONFIRM is formatted
		// with the cost and the current balance, as for characters.
		if (0 >= gachaInfo.crystalNum) {
			this.RequestExeGachaWeapon(sendParam, onComplete);
		} else {
			string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_CONFIRM), gachaInfo.crystalNum, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg,(Dialog.Result sel) => {
				if (sel == Dialog.Result.Yes) {
					this.RequestExeGachaWeapon(sendParam, onComplete);
				} else if (onComplete != null) {
					onComplete(false);
				}
			});
		}
	}
	
	/// <summary>
	/// 武器召喚ガチャエフェクトページ
	/// </summary>
	private void OpenGachaWeaponEffectPage()
	{
		// Started by name, like the character reveal.
		StartCoroutine("OpenGachaWeaponEffectPage_Impl");
	}

	/// <summary>
	/// 武器ガチャエフェクトページ
	/// 演出用のアセット類をロードしたら、武器ガチャトップからエフェクトページに移動する実装は面倒なので元画面を破棄してロードする
	/// </summary>
	private IEnumerator OpenGachaWeaponEffectPage_Impl()
	{
		// The state is set before the fade, so a tap during the reveal already routes to the
		// weapon result page.
		m_state = State.WeaponGacha;

		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		
		yield return new WaitForSeconds(time);

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_PageTop.SetActive(false);
		m_PageActing.SetActive(true);
		m_ObjGachaBG.SetActive(false);
		m_ObjGachaWeaponBG.SetActive(false);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		
		// True only when the player's stock holds no weapon with the result's wId other than the
		// one just drawn; it drives the new mark on the logo.
		bool isNew = (this.m_GachaWeaponResult.presentFlag ? 0 : 1) >= Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindAll((WeaponModel.Param o) => o.wId == this.m_GachaWeaponResult.weapon.wId).Count;
		string pathBGTextureNormal     = "OutGame/WeaponGacha/Textures/bukigachakamado.png";
		string pathBGTextureSilver     = "OutGame/WeaponGacha/Textures/bukigachakamado_silver.png";
		string pathBGTextureGold       = "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";
		string pathGachaWeaponEffect   = "OutGame/WeaponGacha/Prefabs/WeaponGacha.prefab";
		string pathGachaEffectRarity   = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
		
		// The drawn weapon's model path joins the batch, so the model is loaded together with the
		// effect.
		string pathWeaponModel         = this.m_GachaWeaponResult.weapon.GetModelPath();
		
		List<string> paths = new List<string>();
		paths.Add(pathGachaWeaponEffect);
		paths.Add(pathGachaEffectRarity);
		paths.Add(pathBGTextureNormal);
		paths.Add(pathBGTextureSilver);
		paths.Add(pathBGTextureGold);
		paths.Add(pathWeaponModel);
		
		AssetsModel assets = null;
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (AssetsModel a) => {
			assets = a;
		}, true, false));
		
		// Effect objects left from a previous reveal are destroyed before new ones are created.
		if (this.m_ObjGachaWeaponEffect != null) {
			Destroy(m_ObjGachaWeaponEffect);
		}
		
		if (this.m_ObjGachaWeaponEffectRarity != null) {
			Destroy(m_ObjGachaWeaponEffectRarity);
		}

		if (m_ObjGachaEffectRarity != null) {
			Destroy(m_ObjGachaEffectRarity);
		}

		this.m_ObjGachaWeaponEffect = Instantiate(assets.results[pathGachaWeaponEffect].asset) as GameObject;
		WeaponGacha weaponGacha = m_ObjGachaWeaponEffect.GetComponent<WeaponGacha>();
		// The effect's material starts with the normal texture; the event components below get the
		// silver and gold textures to swap in by rarity.
		weaponGacha.m_MeshRendererLion.sharedMaterial.mainTexture = assets.results[pathBGTextureNormal].asset as Texture;
		// Picks the back-light object from the weapon rarity. For example, rarity 5 uses the super
		// rare object, 3 uses the rare one, and 2 uses the normal one.
		if (4 <= this.m_GachaWeaponResult.weapon.rar) {
			m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjSuperRare;
		} else if (3 <= this.m_GachaWeaponResult.weapon.rar) {
			m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjRare;
		} else {
			m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjNormal;
		}
		
		// ロゴ
		this.m_ObjGachaEffectRarity = Instantiate(assets.results[pathGachaEffectRarity].asset) as GameObject;
		this.m_ObjGachaEffectRarity.SetActive(false);
		// The shared logo prefab must contain these child names; a missing one throws on
		// .gameObject.
		GameObject objRearityStar1     = m_ObjGachaEffectRarity.transform.FindChild("star_01").gameObject;
		GameObject objRearityStar2     = m_ObjGachaEffectRarity.transform.FindChild("star_02").gameObject;
		GameObject objRearityStar3     = m_ObjGachaEffectRarity.transform.FindChild("star_03").gameObject;
		GameObject objRearityStar4     = m_ObjGachaEffectRarity.transform.FindChild("star_04").gameObject;
		GameObject objRearityStar5     = m_ObjGachaEffectRarity.transform.FindChild("star_05").gameObject;
		GameObject objRearityRainbow1  = this.m_ObjGachaEffectRarity.transform.FindChild("rainbow_lune").gameObject;
		GameObject objRearityRainbow2  = this.m_ObjGachaEffectRarity.transform.FindChild("rainbow_highlune").gameObject;
		GameObject objRearityRainbow3  = this.m_ObjGachaEffectRarity.transform.FindChild("raobow_starlune").gameObject;
		GameObject objRearityNew       = m_ObjGachaEffectRarity.transform.FindChild("new").gameObject;

		// Every GachaWeaponEvent in the effect gets the same rarity, textures, material, back
		// light and logo, whichever child it sits on.
		GachaWeaponEvent[] components  = m_ObjGachaWeaponEffect.GetComponentsInChildren<GachaWeaponEvent>();
		foreach (GachaWeaponEvent eventItem in components)
		{
			eventItem.Rarity = this.m_GachaWeaponResult.weapon.rar;
			eventItem.SilverTexture = assets.results[pathBGTextureSilver].asset as Texture;
			eventItem.GoldTexture   = assets.results[pathBGTextureGold].asset as Texture;
			eventItem.RarityMaterial = weaponGacha.m_MeshRendererLion.sharedMaterial;
			eventItem.ObjBackLight = m_ObjGachaWeaponEffectRarity;
			eventItem.ObjLogo      = m_ObjGachaEffectRarity;
		}

		this.m_ObjGachaWeaponEffect.SetActive(false);
		this.m_ObjGachaWeaponEffectRarity.SetActive(false);

		objRearityRainbow1.SetActive(false);
		objRearityRainbow2.SetActive(false);
		objRearityRainbow3.SetActive(false);

		// 星の演出
		objRearityStar1.SetActive(false);
		objRearityStar2.SetActive(false);
		objRearityStar3.SetActive(false);
		objRearityStar4.SetActive(false);
		objRearityStar5.SetActive(false);
		
		// Shows one star mark per rarity from 1 to 4. Any other value, including 0, shows star_05.
		// Rainbow marks stay hidden for weapons.
		switch (this.m_GachaWeaponResult.weapon.rar) {
		case 1:
			objRearityStar1.SetActive(true);
			break;
		case 2:
			objRearityStar2.SetActive(true);
			break;
		case 3:
			objRearityStar3.SetActive(true);
			break;
		case 4:
			objRearityStar4.SetActive(true);
			break;
		default:
			objRearityStar5.SetActive(true);
			break;
		}
	
		objRearityNew.SetActive(isNew);
		
		// Every material on the weapon model is switched to the unlit mobile shader, so its look
		// does not depend on the scene lights.
		GameObject objWeapon = Instantiate(assets.results[pathWeaponModel].asset) as GameObject;
		Shader shader        = Shader.Find("Mobile/Unlit (Supports Lightmap)");
		List<Renderer> renderers = new List<Renderer>();
		renderers.AddRange(objWeapon.GetComponentsInChildren<MeshRenderer>());
		renderers.AddRange(objWeapon.GetComponentsInChildren<SkinnedMeshRenderer>());
		foreach (Renderer r in renderers) {
			foreach (Material m in r.materials) {
				m.shader = shader;
			}
		}
		
		m_Weapons.Add(objWeapon);
		// The model is parented by AttachWeapon for its weapon type, then its local transform is
		// reset so it sits at the attach point.
		weaponGacha.AttachWeapon(objWeapon, m_GachaWeaponResult.weapon.WeaponType);
		
		objWeapon.transform.localPosition = Vector3.zero;
		objWeapon.transform.localScale = Vector3.one;
		objWeapon.transform.localRotation = Quaternion.identity;
		
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W, false);
		Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha);
		
		// The effect is activated and started before the fade-in, so it is already playing when
		// the screen clears.
		this.m_ObjGachaWeaponEffect.SetActive(true);
		weaponGacha.Play();
		
		Singleton<TransitionManager>.I.FadeIn(0.0f, time);
		
		yield return new WaitForSeconds(time * 0.75f);
		
		Animation anim = this.m_ObjGachaWeaponEffect.GetComponentInChildren<Animation>();
		// Waits each frame until the effect animation stops and sets no flag afterwards; any tap
		// on the acting page opens the result, whether the animation is done or not.
		while (null != anim && anim.isPlaying) {
			yield return new WaitForEndOfFrame();
		}

	}

	/// <summary>
	/// 武器召喚ガチャリザルトページ
	/// </summary>
	private void OpenGachaWeaponResultPage() {
		StartCoroutine(OpenGachaWeaponResultPage_Imp());
	}

	/// <summary>
	/// 武器召喚ガチャリザルトページ
	/// 演出用のアセット類をロードしたら、ガチャエフェクトページからリザルトページに移動する実装は面倒なので元画面を破棄してロードする
	/// </summary>
	private IEnumerator OpenGachaWeaponResultPage_Imp()
	{
		// Blocks input through the fade, then tears down the reveal before the result UI appears.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		m_PageActing.SetActive(false);
		
		// 演出終了してすぐに移動
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		
		yield return new WaitForSeconds(time);

		// キャラガチャエフェクトのコルーチンを止める
		StopCoroutine("OpenGachaEffectPage_Impl");

		// ロードしたアセットを破棄(いきなり武器ガチャの場合等は必要なので止まらないように設定しておく)
		if (m_ObjGachaEffectCut01 != null) {
			Destroy(m_ObjGachaEffectCut01);
			m_ObjGachaEffectCut01 = null;
		}
		
		if (m_ObjGachaEffectCut02 != null) {
			Destroy(m_ObjGachaEffectCut02);
			m_ObjGachaEffectCut02 = null;
		}
		
		if (m_ObjGachaEffectCut03 != null) {
			Destroy(m_ObjGachaEffectCut03);
			m_ObjGachaEffectCut03 = null;
		}
		
		if (m_ObjGachaEffectRarity != null) {
			Destroy(m_ObjGachaEffectRarity);
			m_ObjGachaEffectRarity = null;
		}
		
		if (m_ObjGachaWeaponEffect != null) {
			Destroy(m_ObjGachaWeaponEffect);
			m_ObjGachaWeaponEffect = null;
		}
		
		if (m_ObjGachaWeaponEffectRarity != null) {
			Destroy(m_ObjGachaWeaponEffectRarity);
			m_ObjGachaWeaponEffectRarity = null;
		}

		foreach (Player player in m_Players) {
			Destroy(player.gameObject);
		}
		
		m_Players.Clear();
		
		foreach (GameObject weapon in m_Weapons) {
			Destroy(weapon.gameObject);
		}
		
		m_Weapons.Clear();

		// The weapon background returns behind the result with the bottom menu closed.
		m_ObjGachaWeaponBG.SetActive(true);
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		GameObject resultObject = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaWeaponResult")) as GameObject;
		resultObject.transform.parent = this.transform;
		resultObject.transform.localPosition = Vector3.zero;
		resultObject.transform.localScale = Vector3.one;
		resultObject.transform.localRotation = Quaternion.identity;
		UI_GachaWeaponResult weaponResult = resultObject.GetComponent<UI_GachaWeaponResult>();
		weaponResult.Owner = this;
		// A repeat draw uses lastWeaponGachaInfo. Only a successful draw destroys the result and
		// replays the reveal, and the jewel label is refreshed either way. Going back refetches
		// the offers and rebuilds the weapon top page.
		weaponResult.Open(m_GachaWeaponResult, (bool ret) => {
			if (ret) {
				this.RequestWeaponGacha(lastWeaponGachaInfo,(b) => {
					if (b) {
						Destroy(resultObject);
						this.OpenGachaWeaponEffectPage();
					}
					weaponResult.RefreshCrystalNum();
				});
			} else {
				this.RequestGachaWeaponInfo(() => {
					Destroy(resultObject);
					this.OpenGachaWeaponTopPage();
				});
			}
		});


	}

	#endregion
}
