/*
 * Displays one unit as a list row and turns touches on that row into callbacks. Open fills the
 * row's labels, weapon icon, rarity stars and equip mark, then loads the face icon asynchronously.
 * OnPressButton arms three shared flags, and Update counts how long the press is held so it can
 * raise a long press. Whichever click, long-press or release handler runs first with its callback
 * set clears those flags, so later handlers for the same press do nothing. SortTypeToShowType maps
 * a list sort setting to the single stat the row should show.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// ユニットリスト用のアイテム
/// </summary>
public class UI_UnitListItem : MonoBehaviour
{
	/// <summary>
	/// 表示するパラメータの種類
	/// </summary>
	public enum ParamShowType
	{
		/// <summary>
		/// With None, Open leaves every stat label empty. With ALL it fills every label, and any
		/// other value fills only the matching label.
		/// </summary>
		None,	// なし
		ALL,	// 全て
		Name,	// 名前のみ
		Level,	// レベルのみ
		HP,		// HPのみ
		SP,		// SPのみ
		ATK,	// ATKのみ
		DEF,	// DEFのみ
		HIT,	// HITのみ
		AGI,	// AGIのみ
		Cost,	// コストのみ
		Total,	// 統率のみ
	}
	
	/// <summary>
	/// ルートオブジェクト
	/// </summary>
	[SerializeField]
	public GameObject m_Root = null;

	/// <summary>
	/// 顔アイコン
	/// </summary>
	[SerializeField]
	private UI_FaceIcon m_FaceIcon = null;
	/// <summary>
	/// 武器のオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_WeaponObject = null;
	/// <summary>
	/// 武器アイコンスプライト
	/// </summary>
	[SerializeField]
	private UISprite m_WeaponIcon = null;
	/// <summary>
	/// 名前
	/// </summary>
	[SerializeField]
	private UILabel m_LabelName = null;
	/// <summary>
	/// 配置コスト
	/// </summary>
	[SerializeField]
	private UILabel m_LabelCost = null;
	/// <summary>
	/// Open empties each of these labels and then refills only the ones the show type selects.
	/// Labels left unassigned in the Inspector are skipped.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelLevel = null;
	[SerializeField]
	private UILabel m_LabelHP = null;
	[SerializeField]
	private UILabel m_LabelSP = null;
	[SerializeField]
	private UILabel m_LabelAtk = null;
	[SerializeField]
	private UILabel m_LabelDef = null;
	[SerializeField]
	private UILabel m_LabelHit = null;
	[SerializeField]
	private UILabel m_LabelAgi = null;
	[SerializeField]
	private UILabel m_LabelTotal = null;
	/// <summary>
	/// レアリティオブジェクトリスト
	/// </summary>
	[SerializeField]
	private List<UISprite> m_Starts = null;
	/// <summary>
	/// 装備中マークオブジェクト
	/// </summary>
	[SerializeField]
	private UISprite m_MarkEquip = null;
	/// <summary>
	/// お気に入りマークオブジェクト
	/// </summary>
	[SerializeField]
	private UISprite m_MarkFavorite = null;
	
	/// <summary>
	/// [UNITY Editor] 当たり判定
	/// </summary>
	[SerializeField]
	private Collider m_Collider = null;
	
	/// <summary>
	/// [UNITY Editor] 
	/// </summary>
	[SerializeField]
	private CardModel.Param.ImageKind m_ImageKind;

	[SerializeField]
	private GameObject m_RotationJoint = null;

	/// <summary>
	/// Set by Open. IconUpdate and the callback receivers read the unit from here.
	/// </summary>
	public UnitModel.Param m_Unit = null;
	/// <summary>
	/// Set by OnPressButton. Update advances m_PressTimer only while this is true.
	/// </summary>
	private bool m_IsPressing = false;
	/// <summary>
	/// Set by OnDragOut and passed to m_OnRelease, so the listener can tell a release after
	/// dragging out from a plain release.
	/// </summary>
	private bool m_IsDragging = false;
	/// <summary>
	/// Armed by OnPressButton. It is cleared by the first click, long-press or release handler that
	/// has a callback to invoke, which keeps later handlers from firing for the same press.
	/// </summary>
	private bool m_IsCallEvent = false;
	
	/// <summary>
	/// Assigned by the owner of the row. Each handler checks for null before invoking.
	/// </summary>
	public Action<UI_UnitListItem> m_OnClick = null;
	public Action<UI_UnitListItem> m_OnPress = null;
	public Action<UI_UnitListItem> m_OnLongPress = null;
	public Action<bool, UI_UnitListItem> m_OnRelease = null;
	public Action<UI_UnitListItem> m_OnDragOut = null;
	
	/// <summary>
	/// Seconds the current press has been held. Update resets it to 0 on every frame without a
	/// press.
	/// </summary>
	public float m_PressTimer = 0.0f;

	/// <summary>
	/// Long-press threshold in seconds. At 60 fps, about 45 held frames pass 0.75 s.
	/// </summary>
	public float m_PressTimeMax = 0.75f;

	/// <summary>
	/// Card id of the last face icon request. A matching id skips the reload, and 0 forces one.
	/// </summary>
	private int m_iconCardId = 0;
	
	/// <summary>
	/// 定期更新
	/// </summary>
	private void Update()
	{
		m_PressTimer = (m_IsPressing) ? m_PressTimer + Time.deltaTime : 0.0f;
		
		// When m_OnLongPress fires it clears m_IsPressing, so the timer drops to 0 on the next
		// frame. If no callback is set, the flag stays true and this call repeats every frame
		// without effect.
		if(m_PressTimer > m_PressTimeMax)
		{
			OnLongPressButton();
		}
	}
	
	public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark)
	{
		// Uses the hand units of the player's current deck to decide the equip mark.
		Open(unit, paramShowType, isShowMark, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits);
	}
	
	/// <summary>
	/// オープン
	/// </summary>
	/// <param name="unit">ユニットデータ</param>
	public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, UnitModel.Param[] handUnits)
	{
		// Null slots are dropped so the query for the equip mark never reads ueId from a null
		// entry.
		List<UnitModel.Param> handUnitList = new List<UnitModel.Param>();
		for(int i=0; i<handUnits.Length; i++)
		{
			if(handUnits[i] != null)
			{
				handUnitList.Add(handUnits[i]);
			}
		}
		
		Open(unit, paramShowType, isShowMark, handUnitList);
	}
	
	public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, List<UnitModel.Param> handUnits)
	{
		// Stored first because IconUpdate and the event callbacks read m_Unit.
		m_Unit = unit;
		
		// 武器種別アイコン
		if(m_WeaponIcon != null)
		{
			m_WeaponIcon.spriteName = unit.Card.GetWeaponIconSpriteName();
			m_WeaponIcon.gameObject.SetActive(true);
		}
		
		// 武器類
		if(null != m_WeaponObject){
			// Stops any running PlayChangUnitActing tween and moves the weapon back to its origin,
			// so a reused row does not keep the offset.
			iTween.StopByName(m_WeaponObject, "PlayChangUnitActing");
			m_WeaponObject.transform.localPosition = Vector3.zero;
		}
		
		// リセット
		if(m_LabelName != null)
		{
			// All labels are cleared first, so reopening the row with a different show type leaves
			// no stale values behind.
			m_LabelName.text = string.Empty;
		}
		
		if(m_LabelLevel != null)
		{
			m_LabelLevel.text = string.Empty;
		}
		
		if(m_LabelCost != null)
		{
			m_LabelCost.text = string.Empty;
		}
		
		if(m_LabelHP != null)
		{
			m_LabelHP.text = string.Empty;
		}

		if(m_LabelSP != null)
		{
			m_LabelSP.text = string.Empty;
		}
		
		if(m_LabelAtk != null)
		{
			m_LabelAtk.text = string.Empty;
		}
		
		if(m_LabelDef != null)
		{
			m_LabelDef.text = string.Empty;
		}
		
		if(m_LabelHit != null)
		{
			m_LabelHit.text = string.Empty;
		}
		
		if(m_LabelAgi != null)
		{
			m_LabelAgi.text = string.Empty;
		}
		
		if(m_LabelTotal != null)
		{
			m_LabelTotal.text = string.Empty;
		}

		// 名前
		if(m_LabelName != null)
		{
			// For example, HP fills only m_LabelHP here and leaves the name and every other label
			// empty.
			if(paramShowType == ParamShowType.Name || paramShowType == ParamShowType.ALL) {
				m_LabelName.text = unit.Name;
			}
		}
		// Lv
		if(m_LabelLevel != null)
		{
			if(paramShowType == ParamShowType.Level || paramShowType == ParamShowType.ALL) {
				m_LabelLevel.text = unit.Level.ToString();
			}
		}
		// コスト
		if(m_LabelCost != null)
		{
			if(paramShowType == ParamShowType.Cost || paramShowType == ParamShowType.ALL) {
				m_LabelCost.text = unit.Card.cost.ToString();
			}
		}
		// HP
		if(m_LabelHP != null)
		{
			if(paramShowType == ParamShowType.HP || paramShowType == ParamShowType.ALL) {
				m_LabelHP.text = unit.HP.ToString();
			}
		}
		// SP
		if(m_LabelSP != null)
		{
			if(paramShowType == ParamShowType.SP || paramShowType == ParamShowType.ALL) {
				m_LabelSP.text = unit.SP.ToString();
			}
		}
		// ATK
		if(m_LabelAtk != null)
		{
			if(paramShowType == ParamShowType.ATK || paramShowType == ParamShowType.ALL) {
				m_LabelAtk.text = unit.Atk.ToString();
			}
		}
		// DEF
		if(m_LabelDef != null)
		{
			if(paramShowType == ParamShowType.DEF || paramShowType == ParamShowType.ALL) {
				m_LabelDef.text = unit.Def.ToString();
			}
		}
		// HIT
		if(m_LabelHit != null)
		{
			if(paramShowType == ParamShowType.HIT || paramShowType == ParamShowType.ALL) {
				m_LabelHit.text = unit.Hit.ToString();
			}
		}
		// AGI
		if(m_LabelAgi != null)
		{
			if(paramShowType == ParamShowType.AGI || paramShowType == ParamShowType.ALL) {
				m_LabelAgi.text = unit.Agi.ToString();
			}
		}
		// 統率力
		if(m_LabelTotal != null)
		{
			if(paramShowType == ParamShowType.Total || paramShowType == ParamShowType.ALL) {
				m_LabelTotal.text = unit.TotalParam.ToString();
			}
		}
		// 装備マーク
		if(m_MarkEquip != null)
		{
			if(isShowMark) {
				bool isHand = false;
				
				// Matches by ueId, not by reference. The mark shows when any hand unit has the
				// same ueId as the displayed unit.
				var list = from u in handUnits where u.ueId == unit.ueId select u;
				if(list.Count() > 0)
				{
					isHand = true;
				}
				
				m_MarkEquip.gameObject.SetActive(isHand);
			} else {
				// With isShowMark false, the mark is hidden whatever the hand contains.
				m_MarkEquip.gameObject.SetActive(false);
			}
		}
		// お気に入りマーク
		if(m_MarkFavorite != null)
		{
			m_MarkFavorite.gameObject.SetActive(false);
		}
		// レアリティ
		foreach(var start in m_Starts.Select((v, i) => new {v, i}))
		{
			// Stars whose index is below the rarity are shown. With rarity 3 and five sprites,
			// indices 0 to 2 are visible and 3 to 4 are hidden. All stars use the same rarity
			// sprite.
			start.v.gameObject.SetActive(start.i < unit.Card.rarity);
			
			start.v.spriteName = unit.Card.GetRaritySpriteName();
		}
		
		if(m_FaceIcon != null)
		{
			IconUpdate();
		}

	}
	
	private void IconUpdate()
	{
		// Skips the load when this card was the last one requested, so reopening the same card
		// does not reload its textures.
		if (m_iconCardId == m_Unit.Card.cardId){
			return;
		}
		// Recorded before the load finishes, so a second Open for the same card during loading
		// does not start another request.
		m_iconCardId = m_Unit.Card.cardId;

		// 顔アイコン
		List<string> paths = new List<string>();
		paths.Add(m_Unit.Card.GetImagePath(m_ImageKind));
		paths.Add(m_Unit.Card.GetIconMaskPath());
		// The icon stays hidden until both textures arrive, so the previous face is not shown
		// meanwhile.
		m_FaceIcon.gameObject.SetActive(false);
		// Requests the face image and its mask together. The callback reads each result by the
		// same path used in the request.
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths , this, delegate(AssetsModel assets)
		{
			if(assets.Error != 0)
			{
				// Choosing Yes resets the id to 0 so the check above passes and the load is
				// retried. Any other choice leaves for the fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate(Dialog.Result sel){
					if(sel == Dialog.Result.Yes)
					{
						m_iconCardId = 0;
						IconUpdate();
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			
			// If either asset is missing, the icon is left hidden.
			AssetModel assetIcon = assets.results[ paths[0] ];
			if( assetIcon == null )
			{
				return;
			}
			AssetModel assetMask = assets.results[ paths[1] ];
			if( assetMask == null )
			{
				return;
			}
			
			if(m_FaceIcon != null)
			{
				m_FaceIcon.Setup(assetIcon.asset as Texture2D, assetMask.asset as Texture2D);

				// Background, evolution step and rarity decorations all come from the unit's card.
				m_FaceIcon.SetBG(m_Unit.Card.WeaponType);
				m_FaceIcon.SetEvol(m_Unit.Card.evolveStep);
				m_FaceIcon.SetRare(m_Unit.Card.rarity);
				m_FaceIcon.gameObject.SetActive(true);
			}
		}, true, false);
	}

	/// <summary>
	/// Moves the weapon object to local y -160 over the given time with easeInOutQuad easing. The
	/// tween name lets Open stop it. Returns false when there is no weapon object.
	/// </summary>
	public bool PlayChangUnitActing(float time){
		if(null == m_WeaponObject){
			return false;
		}
		iTween.MoveTo(m_WeaponObject, iTween.Hash(
			"name", "PlayChangUnitActing", 
			"y", (-160f), 
			"islocal", true, 
			"time", time, 
			"easetype", iTween.EaseType.easeInOutQuad));
		return true;
	}
	
	/// <summary>
	/// タッチの有効化切替
	/// </summary>
	/// <param name="enable"></param>
	public void SetTouchEnable(bool enable)
	{
		m_Collider.enabled = enable;
	}
	
	/// <summary>
	/// 色の有効化切替
	/// </summary>
	/// <param name="enable"></param>
	public void SetColorEnable(bool enable)
	{
		// A gray tint marks the row as disabled, and white restores it.
		m_FaceIcon.chara.color = (enable) ? Color.white : Color.gray;
	}

	/// <summary>
	/// [UNITY Inspector] ボタン通知
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		// Fires only when a press armed m_IsCallEvent and no long press or release has already
		// used it.
		if(m_IsCallEvent && m_OnClick != null)
		{
			m_OnClick.Invoke(this);

			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}
	
	/// <summary>
	/// [UNITY Inspector] ボタン通知
	/// </summary>
	public void OnPressButton(GameObject buttonObj)
	{
		// Start of a touch: sets the flags and lets Update begin counting toward a long press.
		m_IsPressing = true;
		m_IsDragging = false;
		m_IsCallEvent = true;

		if(m_OnPress != null)
		{
			m_OnPress.Invoke(this);
		}
	}
	
	/// <summary>
	/// [UNITY Inspector] ボタン通知
	/// </summary>
	public void OnLongPressButton()
	{
		if(m_IsCallEvent && m_OnLongPress != null)
		{
			m_OnLongPress.Invoke(this);

			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}
	
	/// <summary>
	/// [UNITY Inspector] ボタン通知
	/// </summary>
	public void OnReleaseButton(GameObject buttonObj)
	{
		if(m_IsCallEvent && m_OnRelease != null)
		{
			// The current drag state is passed along so the listener can treat a release after
			// dragging out differently.
			m_OnRelease.Invoke(m_IsDragging, this);

			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}
	
	/// <summary>
	/// [UNITY Inspector] Drag通知
	/// </summary>
	private void OnDragOut()
	{
		// Acts once per press, while pressing and not yet dragging. Clearing m_IsPressing stops
		// the long-press timer, and m_IsCallEvent stays set so the release still fires.
		if(m_IsPressing && !m_IsDragging)
		{
			if(m_OnDragOut != null)
			{
				m_OnDragOut.Invoke(this);

				m_IsPressing = false;
				m_IsDragging = true;
			}
		}
	}
	
	public static UI_UnitListItem.ParamShowType SortTypeToShowType(ConfigModel.Param.SortType s)
	{
		switch(s)
		{
			// Date, Rare and any unlisted sort type show no stat. Every other sort type maps to
			// the show type of the same name.
			case ConfigModel.Param.SortType.Date:
			default:
				return UI_UnitListItem.ParamShowType.None;
			case ConfigModel.Param.SortType.Level:
				return UI_UnitListItem.ParamShowType.Level;
			case ConfigModel.Param.SortType.HP:
				return UI_UnitListItem.ParamShowType.HP;
			case ConfigModel.Param.SortType.SP:
				return UI_UnitListItem.ParamShowType.SP;
			case ConfigModel.Param.SortType.ATK:
				return UI_UnitListItem.ParamShowType.ATK;
			case ConfigModel.Param.SortType.DEF:
				return UI_UnitListItem.ParamShowType.DEF;
			case ConfigModel.Param.SortType.HIT:
				return UI_UnitListItem.ParamShowType.HIT;
			case ConfigModel.Param.SortType.AGI:
				return UI_UnitListItem.ParamShowType.AGI;
			case ConfigModel.Param.SortType.Cost:
				return UI_UnitListItem.ParamShowType.Cost;
			case ConfigModel.Param.SortType.Total:
				return UI_UnitListItem.ParamShowType.Total;
			case ConfigModel.Param.SortType.Rare:
				return UI_UnitListItem.ParamShowType.None;
		}
	}
}
