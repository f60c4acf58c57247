/*
 * Shows a weapon list for one of several modes (equip, shop, enhance, sell, evolve), together with
 * the selected weapon's stats, an optional unit model holding that weapon and, in some modes, a
 * standalone spinning weapon model. Open hides the panels and hands the weapons to SetupWeapoList.
 * If a unit is given, it first loads and spawns that unit in a coroutine; it then fills the page
 * info and the selected weapon's details, slides the panels in and places the tutorial finger. The
 * Decide button goes through ProcessEquipedWeapon, which may show a dialog before Close(true).
 * Close slides everything out; when the list panel finishes, it cleans up and reports the chosen
 * weapon, or null, through m_OnClose. The shared state is the selection in m_TempWeapon, the
 * spawned m_Player, the list rows and the loaded model paths.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// 武器リストUI
public partial class UI_WeaponEditList : MonoBehaviour
{
	//--------------------------------------------------------------
	// constant
	//--------------------------------------------------------------
	public const int ROW_MAX = 3;

	//emun
	public enum MODE {
		/// <summary>
		/// Mode changes which panels animate and what gets loaded. EQUIPMENT uses the unit name and
		/// model panels and adds a "+" prefix to stats, ENHANCE and EVOL use the gold panel, and
		/// ENHANCE, EVOL and SELL load the standalone weapon model. SHOP gets an empty default
		/// name.
		/// </summary>
		EQUIPMENT = 0,
		SHOP,
		ENHANCE,
		SELL,
		EVOL,
	};

	private enum State {
		INIT = 0,
		EASEIN,
		WAIT,
		EASEOUT,
	};

	//UI-Ease
	[System.Serializable]
	public
	class GameObjectEase {
		/// <summary>
		/// When target is null, EaseIn, EaseOut and ReadyToEaseIn return at once, so an unassigned
		/// panel slot is simply skipped.
		/// </summary>
		public GameObject	target;
		/// <summary>
		/// Hidden local position. The shown position is always Vector3.zero in the parent's space.
		/// </summary>
		public Vector3		hidePos;	//移動位置
		public		iTween.EaseType	easeInType;			// easeType
		public		float			easeInTime;			// 表示時間(0.0f:pop)
		public		float			easeInDelay;		// delay
		public		iTween.EaseType	easeOutType;
		public		float			easeOutTime;
		public		float			easeOutDelay;

		/// <summary>
		/// Fixed tween names let Skip find and finish these tweens by name.
		/// </summary>
		private		string			easeInName = "easein";
		private		string			easeOutName = "easeout";

	    // 開く
	    public void EaseIn( System.Action onComplete )
	    {
			if (target == null) return;

			// Stopping any running tween first keeps a half-finished EaseOut from fighting this
			// move. Snapping to hidePos makes every slide-in start from the same spot.
			iTween.Stop( target.gameObject );
			target.transform.localPosition = hidePos;
			// On finish it snaps exactly to zero, then calls onComplete without a null check, so
			// callers pass an empty delegate when they need nothing.
			System.Action a = delegate(){
				target.transform.localPosition = Vector3.zero;
				onComplete();
			};
			iTween.MoveTo(target.gameObject, iTween.Hash( "name", easeInName, "position", Vector3.zero, "islocal", true, "delay", easeInDelay, "time", easeInTime, "easetype", easeInType, "oncomplete", a));
	    }

	    // 閉じる
	    public void EaseOut( System.Action onComplete )
	    {
			if (target == null) return;

			// Mirror of EaseIn: it starts from the shown position and ends snapped to hidePos
			// before onComplete runs.
			iTween.Stop( target.gameObject );
			target.transform.localPosition = Vector3.zero;
			System.Action a = delegate(){
				target.transform.localPosition = hidePos;
				onComplete();
			};
			
			iTween.MoveTo(target.gameObject, iTween.Hash( "name", easeOutName, "position", hidePos, "islocal", true, "delay", easeOutDelay, "time", easeOutTime, "easetype", easeOutType, "oncomplete", a));
	    }

	    // 開く前に移動
	    public void ReadyToEaseIn()
	    {
			if (target == null) return;

			// Moves the panel off-screen without a tween, so it does not show in place before
			// EaseIn starts.
			target.transform.localPosition = hidePos;
	    }

	    // スキップ
	    public void Skip()
	    {
			// StopAndCompleteByName jumps a tween to its end, so the final position and the
			// oncomplete callback still happen.
			iTween.StopAndCompleteByName( target.gameObject, easeInName );
			iTween.StopAndCompleteByName( target.gameObject, easeOutName );
	    }
	}

	/// <summary>
	/// One slide animation per panel. Which of these run depends on mMode, as chosen in
	/// ReadyToEaseInUI, EaseInUI and Close.
	/// </summary>
	[SerializeField] private		GameObjectEase  		m_EaseUnitName;
	[SerializeField] private		GameObjectEase  		m_EaseParam;
	[SerializeField] private		GameObjectEase  		m_EaseGold;
	[SerializeField] private		GameObjectEase  		m_EaseModel;
	[SerializeField] private		GameObjectEase  		m_EaseList;
	[SerializeField] private		GameObjectEase  		m_EaseWeaponName;
	[SerializeField] private		GameObjectEase   		m_EaseWeaponObject;
	[SerializeField] private		GameObjectEase   		m_EaseBottom;

	//選択中の武器
	[SerializeField] private UILabel						m_LabelName;
	[SerializeField] private UILabel						m_LabelLevel;
	[SerializeField] private List<UISprite>					m_SpriteRare;
	[SerializeField] private List<UISprite>					m_SpriteEvolFrame;
	[SerializeField] private List<UISprite>					m_SpriteEvolIcon;
	[SerializeField] private UILabel						m_LabelAtk;
	[SerializeField] private UILabel						m_LabelAtkChara;
	[SerializeField] private UILabel						m_LabelDef;
	[SerializeField] private UILabel						m_LabelDefChara;
	[SerializeField] private UILabel						m_LabelHit;
	[SerializeField] private UILabel						m_LabelHitChara;
	[SerializeField] private UILabel						m_LabelAgi;
	[SerializeField] private UILabel						m_LabelAgiChara;

	[SerializeField] private UISprite						m_SpriteElmName;	// 属性アイコン名ベース
	[SerializeField] private UILabel						m_LabelElm;			// 属性倍数
	[SerializeField] private UISprite						m_SpriteElm;		// 属性アイコン
	[SerializeField] private UISprite						m_SpriteBadName;
	[SerializeField] private UILabel						m_LabelBad;			// 状態異常
	[SerializeField] private UISprite						m_SpriteBad;
	
	//中間
	[SerializeField] private UIPanel						m_WeaponList;
	/// <summary>
	/// Highlight moved over the row of the selected weapon, and shown only while a weapon is
	/// selected.
	/// </summary>
	[SerializeField] private UISprite						m_SpriteCursor;
	
	//サイドバー
	[SerializeField] private UILabel						m_LabelWeaponCount;
	[SerializeField] private UILabel						m_LabelWeaponMax;
	[SerializeField] private UILabel						m_LabelPageCount;
	[SerializeField] private UISprite						m_SpriteWeaponElm;			// 属性アイコン名ベース
	[SerializeField] private UISprite						m_SpriteCursorLeft;
	[SerializeField] private UISprite						m_SpriteCursorRight;

	//プレイヤー
	[SerializeField] private		UILabel					m_InnWeaponLabelNickName;
	[SerializeField] private		UILabel					m_InnWeaponLabelName;
	[SerializeField] private		UILabel					m_InnWeaponLabelPlayerLV;
	[SerializeField] private		UISprite[]				m_InnWeaponSpritePlayerRarities;
	[SerializeField] private		UISprite				m_InnWeaponSpritePlayerElm;
	[SerializeField] private		UISprite				m_InnWeaponSpritePlayerElmFoot;

	//お金とか
	[SerializeField] private		UILabel					m_LabelMoney;

	/// <summary>
	/// Parent of the spawned unit model, which is placed at its origin.
	/// </summary>
	[SerializeField]				public GameObject		m_ModelRoot;
	[SerializeField]				public GameObject		m_WeaponObjectParent;
	[SerializeField]				private	UIButton		m_ButtonOK;

    [SerializeField] private		UIScrollBar	 			m_ScrollBar;

	/// <summary>
	/// Row components of the list. ClearList destroys their GameObjects and empties this list.
	/// </summary>
	private List<UI_WeaponEditListItem> 					m_WeaponListItems = new List<UI_WeaponEditListItem>();
	/// <summary>
	/// m_EquipedWeapon is the unit's weapon at Open, and m_TempWeapon is the current choice. Both
	/// start the same, and a difference is what makes IsModifyWeapon true.
	/// </summary>
	private		WeaponModel.Param         					m_EquipedWeapon;		// 装備武器
	private		WeaponModel.Param         					m_TempWeapon;			// 選択中の武器
	/// <summary>
	/// Row whose m_EquipedUnit is read by GetSnatchedUnit and ProcessEquipedWeapon. When it is
	/// null, both treat the weapon as held by no unit.
	/// </summary>
	private		UI_WeaponEditListItem						m_WeaponListItemLast;

	private		Player										m_Player;
	private		UnitModel.Param								m_Unit;
	/// <summary>
	/// Resource path of the weapon last attached to the unit model. It is unloaded only once the
	/// next load has finished.
	/// </summary>
	private		string     									m_TempWeaponPath;
	private		State										mState;
	private		UI_Finger									m_Finger;

	/// <summary>
	/// Called once, after the list panel has slid out, with m_TempWeapon when the choice was
	/// decided and null otherwise.
	/// </summary>
	public		System.Action<WeaponModel.Param>       	m_OnClose;

	/// <summary>
	/// Position of m_Unit in m_UnitList. A value of -1 means the unit is not in the list.
	/// </summary>
	private		int											m_UnitListIndex = 0;
	private		List<UnitModel.Param>						m_UnitList;

	[SerializeField] public MODE mMode = MODE.ENHANCE;

	/// <summary>
	/// Standalone weapon model spun by Update, together with the resource path it was loaded from.
	/// </summary>
	private		GameObject							m_WeaponObject;
	private		string     							m_LastPath   = string.Empty;

    [SerializeField]				private		UISprite	m_SpriteOK;
    [SerializeField]				private		UISprite	m_SpriteOKText;

	/// <summary>
	/// The order matters: panels are hidden before anything is shown, and the selection is set
	/// before the list and details are built. Example: with no unit, m_TempWeapon is null, so
	/// OnAttachWeapon shows the mode's default message and disables OK.
	/// </summary>
	public void Open( List<WeaponModel.Param> weapons, List<UnitModel.Param> equipments = null, UnitModel.Param unit = null )
	{
		ReadyToEaseInUI();

		WeaponModel.Param equipedWeapon = unit == null ? null : unit.Weapon;
		m_TempWeapon = m_EquipedWeapon = equipedWeapon;
		this.SetupWeapoList( weapons, equipedWeapon, equipments );
        // Deferred so that the details and the slide-in happen only after the unit model exists,
        // which lets OnAttachWeapon find m_Player and attach the weapon to it.
        System.Action action = delegate () {
            this.OnUpdateWeaponList( equipedWeapon );
            this.OnAttachWeapon( m_TempWeapon );
            this.EaseInUI();
            this.UpdateTutorialFinger();
        };
        if (unit == null)
        {
            action();
        }
        else
        {
            this.SetUnit( unit, action );
        }
	}

	public void SetUnit( UnitModel.Param unit, System.Action onComplete )
	{
		// A null unit returns here without calling onComplete, so the caller's continuation never
		// runs.
		if (unit == null) return;

		m_Unit = unit;
		PutPlayerInfo();
		// The player info labels are filled at once, while the model loads asynchronously and
		// calls onComplete when it is placed.
		StartCoroutine(PopCharacter( m_Unit, onComplete ));
	}

	public void SetUnitList( List<UnitModel.Param> units )
	{
		if (m_Unit == null) return;
		if (units == null) return;
		// Reset first, so a unit missing from the new list leaves the index at -1 and GetNextUnit
		// returns null.
		m_UnitListIndex = -1;
		m_UnitList = units;
		if(m_UnitList.Contains(m_Unit)){
			m_UnitListIndex = m_UnitList.IndexOf(m_Unit);
		}
	}

	private UnitModel.Param GetNextUnit( int dir )
	{
		if (m_Unit == null) return null;
		if (m_UnitList == null) return null;
		if (m_UnitListIndex < 0) return null;
		// A direction of 0, or a list with fewer than two units, returns the current unit.
		if (dir == 0 || m_UnitList.Count < 2) return m_Unit;
		// Adding Count keeps the sum non-negative when stepping backward. Example with 4 units:
		// from index 0 with dir -1, (0+4-1)%4 = 3, the last unit; from index 3 with dir +1,
		// (3+4+1)%4 = 0.
		int next = (m_UnitListIndex + m_UnitList.Count + dir) % m_UnitList.Count;
		return m_UnitList[next];
	}

	private System.Collections.IEnumerator PopCharacter(UnitModel.Param unit, System.Action onComplete)
	{
		// Waits for the unit's assets to finish loading before spawning the unit.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnit(unit));
		
		yield return new WaitForEndOfFrame();
		
		// キャラクター生成
		if( m_Player != null )
		{
			// Destroys the earlier model so that only one unit model exists under the root.
			UnityEngine.Object.Destroy( m_Player.gameObject );
			m_Player = null;
		}
		m_Player = Singleton<CharacterManager>.I.PopWeaponEquipPlayer( unit.Card, unit.Weapon );
		if( m_Player != null )
		{
			// Parented with a reset scale, position and rotation, so the model sits exactly at
			// m_ModelRoot's origin.
			m_Player.gameObject.transform.parent = m_ModelRoot.transform;
			m_Player.gameObject.transform.localScale = Vector3.one;
			m_Player.gameObject.transform.localPosition = Vector3.zero;
			m_Player.gameObject.transform.localRotation = Quaternion.identity;
		}
		// Runs even if no player could be spawned. In that case OnAttachWeapon skips the
		// unit-weapon load because m_Player is null.
		onComplete();
	}

	public void ReadyToEaseInUI()
	{
		// Uses the same mode-to-panel choice as EaseInUI and Close, so every panel that slides in
		// was first hidden.
		if (mMode == MODE.EQUIPMENT)
		{
			m_EaseUnitName.ReadyToEaseIn();
			m_EaseModel.ReadyToEaseIn();
		}
		else if (mMode == MODE.ENHANCE || mMode == MODE.EVOL)
		{
			m_EaseGold.ReadyToEaseIn();
		}
		m_EaseParam.ReadyToEaseIn();
		m_EaseList.ReadyToEaseIn();
		m_EaseWeaponName.ReadyToEaseIn();
		m_EaseWeaponObject.ReadyToEaseIn();
		m_EaseBottom.ReadyToEaseIn();

		//カーソルOFF(武器選択してないと表示されないように変更)
		m_SpriteCursor.gameObject.SetActive(false);
	}

	/// <summary>
	/// Each EaseIn gets an empty delegate because EaseIn calls onComplete without a null check.
	/// </summary>
	public void EaseInUI()
	{
		if (mMode == MODE.EQUIPMENT)
		{
			m_EaseUnitName.EaseIn(delegate () { });
			m_EaseModel.EaseIn(delegate () { });
		}
		else if (mMode == MODE.ENHANCE || mMode == MODE.EVOL)
		{
			m_EaseGold.EaseIn(delegate () { });
		}
		m_EaseParam.EaseIn(delegate () { });
		m_EaseList.EaseIn(delegate () { });
		m_EaseWeaponName.EaseIn(delegate () { });
		m_EaseWeaponObject.EaseIn(delegate () { });
		m_EaseBottom.EaseIn(delegate () { });
	}

	// プレイヤー情報を入れる
	private void PutPlayerInfo()
	{
		if( m_Unit != null )
		{
			// Only attack, defense and hit are taken from the unit's card here.
			m_LabelAtkChara.text   = m_Unit.Card.atk.ToString();
			m_LabelDefChara.text   = m_Unit.Card.def.ToString();
			m_LabelHitChara.text   = m_Unit.Card.hit.ToString();
			SetUnitParam(m_Unit);
		}
	}

	public void SetUnitParam(UnitModel.Param unitParam)
	{
		// Shows the first rarity sprites and hides the rest. Example: rarity 3 with 5 sprites
		// shows indexes 0 to 2 and hides 3 and 4.
		for (int i = 0; i < m_InnWeaponSpritePlayerRarities.Count(); i++) {
			if (i < unitParam.Card.rarity)
			{
				m_InnWeaponSpritePlayerRarities[i].gameObject.SetActive(true);
				m_InnWeaponSpritePlayerRarities[i].spriteName = unitParam.Card.GetRaritySpriteName();
			}
			else
			{
				m_InnWeaponSpritePlayerRarities[i].gameObject.SetActive(false);
			}
		}
		
		m_InnWeaponLabelName.text      = unitParam.Card.name;
		m_InnWeaponLabelPlayerLV.text  = unitParam.Level.ToString();
		// Reads unitParam.Weapon, so the unit is expected to carry a weapon.
		m_InnWeaponSpritePlayerElm.spriteName = unitParam.Weapon.GetSpriteElmName();
		m_InnWeaponSpritePlayerElmFoot.spriteName = unitParam.Weapon.GetSpriteElmName();
	}

	/// <summary>
	/// Returns the unit that currently holds the chosen weapon, or null when there is no chosen row
	/// or the weapon is unequipped.
	/// </summary>
	public UnitModel.Param GetSnatchedUnit()
	{
		if (m_WeaponListItemLast == null) return null;
		return m_WeaponListItemLast.m_EquipedUnit;
	}

	/// <summary>
	/// Gate before deciding. In SELL mode, an equipped weapon only brings up a warning, and
	/// onComplete is never called. In EQUIPMENT mode, a weapon held by another unit needs a Yes
	/// before it goes ahead. Every other case goes ahead at once.
	/// </summary>
	private void ProcessEquipedWeapon(System.Action onComplete)
	{
		if (m_WeaponListItemLast == null) { onComplete(); return; }

		var unit = m_WeaponListItemLast.m_EquipedUnit;
		if (unit == null) { onComplete(); return; }

		if (mMode == MODE.SELL) {
			var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_WARN_EQUIP), unit.Name);
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message, delegate(Dialog.Result sel) {}  );
		} else if (mMode == MODE.EQUIPMENT) {
			// Units are compared by ucId, so a weapon this unit already holds needs no
			// confirmation.
			if (m_Unit != null && m_Unit.ucId == unit.ucId) 
			{
				// もともと自分が装備してた
				onComplete();   
				return;
			}

			var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EQUIP_CONFIRM_SWAP), unit.Name);

			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result sel) {
				if (sel == Dialog.Result.No) {
					return;
				}
				onComplete();    
			});
		} else {
			onComplete();
		}
	}

	public void CleanUp()
	{
		if(m_Player != null )
		{
			UnityEngine.Object.Destroy( m_Player.gameObject );
		}
		ClearList();
	}

	/// <summary>
	/// Closes with the selection decided or discarded. Only the list panel's completion runs
	/// CleanUp and the callback, so m_OnClose fires once, after that slide ends.
	/// </summary>
	public void Close(bool isDecide)
	{
        m_SpriteCursor.gameObject.SetActive(false);

		// Stops this component's PopCharacter and model-load coroutines, so their callbacks no
		// longer run while the panels close.
		StopAllCoroutines();

		System.Action oncomplete = delegate() {
			if( m_OnClose != null )	m_OnClose( (isDecide) ? m_TempWeapon : null );
		};

		if (mMode == MODE.EQUIPMENT)
		{
			m_EaseUnitName.EaseOut(delegate () { });
			m_EaseModel.EaseOut(delegate () { });
		}
		else if (mMode == MODE.ENHANCE || mMode == MODE.EVOL)
		{
			m_EaseGold.EaseOut(delegate () { });
		}
		m_EaseParam.EaseOut(delegate () { });
		m_EaseList.EaseOut( delegate() { CleanUp(); oncomplete(); } );
		m_EaseWeaponName.EaseOut(delegate () { });
		m_EaseWeaponObject.EaseOut(delegate () { });
		m_EaseBottom.EaseOut(delegate () { });
	}

	public void ClearList()
	{
		// Destroys every row, empties the list, then resets the list panel's scroll to zero.
		foreach( UI_WeaponEditListItem item in m_WeaponListItems )
		{
			Destroy(item.gameObject);
		}
		m_WeaponListItems.Clear();

		Util.ClearPanelScroll( m_WeaponList, Vector3.zero );
	}

	// 各ページ情報を更新
	public void OnUpdatePageInfo()
	{
        // Both arrows start hidden and are shown below only toward pages that exist.
        m_SpriteCursorLeft.gameObject.SetActive(false);
        m_SpriteCursorRight.gameObject.SetActive(false);

		if (m_WeaponListItems != null)
		{
			// This local 9, not the class constant, is the page size used for the page count.
			var ROW_MAX   = 9;
			var pageIndex = 1;
			var pageMax   = 1;
			// Counts only rows with weaponId above 0, while the page count below uses every row.
			var weaponCount = m_WeaponListItems.Where(x => x.m_Weapon.weaponId > 0).Count();
			var weaponMax = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon;
			
			// 武器数
			m_LabelWeaponCount.text = weaponCount.ToString("#,0");
			m_LabelWeaponMax.text   = weaponMax.ToString("#,0");

			//左右カーソルフラグ
			if (m_WeaponListItems.Count > ROW_MAX)
			{
				// Example: 20 rows give CeilToInt(20/9) = 3 pages.
				pageMax   = Mathf.CeilToInt((float)m_WeaponListItems.Count / (float)ROW_MAX );

				if ( m_ScrollBar != null)
				{
					// Maps the scroll value from 0 to 1 onto the pages, with truncation. With 3
					// pages, a value of 0.5 gives 1+2×0.5 = page 2, and 1.0 gives page 3.
					pageIndex = (int)(1f + (pageMax - 1) * m_ScrollBar.value);
				}
				
			}

			//武器一覧ページ情報
			m_LabelPageCount.text = string.Format("{0}/{1}", pageIndex, pageMax);

			//左右カーソル
			if (pageIndex < pageMax) {
				m_SpriteCursorRight.gameObject.SetActive(true);
			}
			if (pageIndex > 1) {
				m_SpriteCursorLeft.gameObject.SetActive(true);
			}
		}
		else
		{
			// Fallback text when there is no row list.
			m_LabelWeaponCount.text = "-";
			m_LabelPageCount.text   = "-/-";
		}
	}

	private void OnUpdateWeaponList(WeaponModel.Param equipedWeapon)
	{
		// ページ情報を更新
		OnUpdatePageInfo();

		if( equipedWeapon != null )
		{
			// The sidebar element icon follows the equipped weapon, not the current selection.
			m_SpriteWeaponElm.spriteName = equipedWeapon.GetSpriteElmName();
		}
	}

	private void OnAttachWeapon(WeaponModel.Param weapon)
	{
        // The cursor is shown only while a weapon is selected. Its position is updated further
        // below.
        m_SpriteCursor.gameObject.SetActive(weapon != null);

		if (weapon == null) {
			// With nothing selected, OK is disabled, the name label shows the mode's prompt and
			// every stat, icon and model is cleared.
			SetButtonOKEnable(false);

			//武器未選択
			switch( mMode )
			{
			case MODE.EQUIPMENT:
				m_LabelName.text    = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_DEFAULTMSG_EQUIP);
				break;
			case MODE.ENHANCE:
				m_LabelName.text    = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_DEFAULTMSG_ENHANCE);
				break;
			case MODE.EVOL:
				m_LabelName.text    = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_DEFAULTMSG_EVOLVE);
				break;
			case MODE.SELL:
				m_LabelName.text    = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_DEFAULTMSG_SELL);
				break;
			default:
				m_LabelName.text    = string.Empty;
				break;
			}

			m_LabelLevel.text   = string.Empty;
			m_LabelAtk.text     = string.Empty;
			m_LabelDef.text     = string.Empty;
			m_LabelHit.text     = string.Empty;
			m_LabelElm.text     = string.Empty;
			m_LabelBad.text     = string.Empty;
			m_SpriteElmName.gameObject.SetActive(false);
			m_SpriteElm.gameObject.SetActive(false);
			m_SpriteBadName.gameObject.SetActive(false);
			m_SpriteBad.gameObject.SetActive(false);
			m_WeaponObjectParent.gameObject.SetActive(false);
			m_SpriteRare.ForEach(i => i.gameObject.SetActive(false));
			m_SpriteEvolFrame.ForEach(i => i.gameObject.SetActive(false));
			m_SpriteEvolIcon.ForEach (i => i.gameObject.SetActive(false));
		}
		else
		{
			SetButtonOKEnable(true);

			// UwId 0 marks the default weapon. Its name comes from the default weapon for its
			// type, and no level is shown.
			bool dflt = (weapon.UwId == 0);

			// In EQUIPMENT mode, each stat is shown with a leading "+".
			string pref = (mMode == MODE.EQUIPMENT) ? "+" : string.Empty;

			m_LabelName.text    = dflt ? WeaponModel.GetDefaultWeapon(weapon.WeaponType).name : weapon.name;
			m_LabelLevel.text   = dflt ? string.Empty : string.Format("{0}/{1}", weapon.level, weapon.levelMax);
			m_LabelAtk.text     = pref + weapon.atk.ToString("#,0");
			m_LabelDef.text     = pref + weapon.def.ToString("#,0");
			m_LabelHit.text     = pref + weapon.hit.ToString("#,0");

			// Without elemental damage, the element label shows the shared no-damage text and both
			// element sprites are hidden.
			if( weapon.HasElementDamage() )
			{
				m_LabelElm.text               = pref + weapon.elemAtk.ToString("#,0");
				m_SpriteElmName.gameObject.SetActive(true);
				m_SpriteElmName.spriteName    = weapon.GetSpriteElementName();
				m_SpriteElm.gameObject.SetActive(true);
			}
			else
			{
				m_LabelElm.text               = WeaponModel.Param.ElementNoDamageLabel;
				m_SpriteElmName.gameObject.SetActive(false);
				m_SpriteElm.gameObject.SetActive(false);
			}

			if( weapon.HasBadStatus() )
			{
				// Shows the level message followed by statLv, for example the message then 2.
				m_LabelBad.text               = string.Format( "{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), weapon.statLv);
				m_SpriteBadName.gameObject.SetActive(true);
				m_SpriteBadName.spriteName    = weapon.GetSpriteBadStatusName();
				m_SpriteBad.gameObject.SetActive(true);
			}
			else
			{
				m_LabelBad.text               = weapon.GetBadStatusName();
				m_SpriteBadName.gameObject.SetActive(false);
				m_SpriteBad.gameObject.SetActive(false);
			}

			//レアリティの星表示
			foreach (var s in m_SpriteRare.Select((v, i) => new { v, i })) {
				s.v.spriteName = weapon.GetRarityStarSpriteName(false);
				s.v.gameObject.SetActive(s.i < weapon.rarity);
			}

			//進化フレーム
			foreach (var s in m_SpriteEvolFrame.Select((v, i) => new { v, i })) {
				// One frame for each possible evolution step, shown at indexes below evolMax.
				s.v.gameObject.SetActive((s.i < weapon.evolMax));
			}
			
			//進化アイコン
			foreach (var s in m_SpriteEvolIcon.Select((v, i) => new { v, i })) {
				s.v.spriteName = weapon.GetSpriteElmName();
				// Uses <=, so evolStep 0 lights one icon and evolStep 2 lights three.
				s.v.gameObject.SetActive((s.i <= weapon.evolStep));
			}

			// 選択カーソルの移動
			var item = m_WeaponListItems.Find( i => i.m_Weapon.uwId == weapon.uwId );
			if( item != null )
			{
				m_SpriteCursor.transform.localPosition = item.transform.localPosition;
            }

            if ( m_Player != null )
			{
				// 武器モデル生成
				var path = WeaponModel.GetModelPath(weapon.weaponId);
				// The callback checks m_Player again because the model may be gone before the load
				// ends. The earlier path is unloaded only after the new weapon is attached.
				StartCoroutine(Singleton<ResourceManager>.I.LoadAsync( path, this, delegate(AssetModel asset) {
					if( m_Player != null )
					{
						m_Player.SetupWeapon( weapon.weaponId );
						if( m_TempWeaponPath != null )
							Singleton<ResourceManager>.I.Unload(m_TempWeaponPath, this);
						m_TempWeaponPath = path;
					}
				} ));
			}

			// Only these modes show the standalone spinning weapon model.
			if (mMode == MODE.ENHANCE || mMode == MODE.EVOL || mMode == MODE.SELL)
			{
				LoadWeaponObject(weapon);
			}
		}

		UpdateTutorialFinger();
	}

	/// <summary>
	/// Loads the weapon's model asynchronously and replaces m_WeaponObject with a fresh instance.
	/// The callback gives up on a null asset, a failed instantiate or a missing parent.
	/// </summary>
	private void LoadWeaponObject( WeaponModel.Param weapon )
	{
		// 武器モデル生成
		var path = WeaponModel.GetModelPath(weapon.weaponId);
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync( path, this, delegate(AssetModel asset) {
			
			if (asset == null) { return; }
			
			var instance = asset.asset;
			if (instance == (UnityEngine.Object)null) { return; }
			
			if (m_WeaponObject != null)
			{
				// The earlier model is destroyed only after the new asset has arrived, so a failed
				// load keeps the old one on screen.
				Destroy(m_WeaponObject);
				m_WeaponObject = null;
			}
			
			m_WeaponObject = UnityEngine.Object.Instantiate( instance ) as GameObject;
			if (m_WeaponObject == null) { return; }
			if (m_WeaponObjectParent == null) 
			{ 
				Destroy(m_WeaponObject.gameObject); 
				return; 
			}
			
			m_WeaponObject.transform.parent        = m_WeaponObjectParent.transform;
			// Puts the whole instanced hierarchy on the SystemGUI layer.
			Util.SetLayerInChildren( m_WeaponObject.transform, "SystemGUI" );
			// The tables are indexed by WeaponType - 1, so type 1 uses entry 0. This expects a
			// WeaponType from 1 to 6, the length of each table.
			m_WeaponObject.transform.localPosition = WeaponPositionTable[ (int)weapon.WeaponType - 1 ];
			m_WeaponObject.transform.localScale    = WeaponScaleTable[    (int)weapon.WeaponType - 1 ];
			m_WeaponObject.transform.localRotation = WeaponRotationTable[ (int)weapon.WeaponType - 1 ];
			
			m_WeaponObjectParent.gameObject.SetActive(true);
			// Resets the spin, so each new weapon starts facing the same way before Update turns
			// it.
			m_WeaponObjectParent.transform.localRotation = Quaternion.identity;
			
			// The earlier path is unloaded only when it differs, so reloading the same weapon
			// keeps its asset loaded.
			if (! string.IsNullOrEmpty(m_LastPath) && path != m_LastPath) 
			{
				Singleton<ResourceManager>.I.Unload(m_LastPath, this); 
			}
			m_LastPath = path;
			
		} ));
	}

    /// <summary>
    /// Spins the weapon model about its Y axis at 20 degrees per unit of DeltaTime3D. Example: 0.5
    /// gives 10 degrees in that frame.
    /// </summary>
    void Update()
    {
        if (m_WeaponObject == null || m_WeaponObjectParent == null) return;

        m_WeaponObjectParent.transform.Rotate( 0f, 20f * Singleton<TimeManager>.I.DeltaTime3D, 0f );
    }


	/// <summary>
	/// Position, scale and rotation tables share one order of weapon types, given by their
	/// comments, and are read by LoadWeaponObject.
	/// </summary>
	private static Vector3[]          WeaponPositionTable = new Vector3[] {
		new Vector3( -80f, -40f, 0f), // 片手剣
		new Vector3(   0f,   0f, 0f), // 両手剣
		new Vector3( -30f,  20f, 0f), // 槍
		new Vector3(-110f, -20f, 0f), // 暗黒剣
		new Vector3(   0f,   0f, 0f), // スパナ
		new Vector3(   0f,   0f, 0f), // 両手剣(間接打撃)
	};
	private static Vector3[]          WeaponScaleTable = new Vector3[] {
		new Vector3(400f, 400f, 400f), 	// 片手剣
		new Vector3(800f, 800f, 800f), 	// 両手剣
		new Vector3(250f, 250f, 250f), 	// 槍
		new Vector3(250f, 250f, 250f), 	// 暗黒剣
		new Vector3(440f, 440f, 440f), 	// スパナ
		new Vector3(400f, 400f, 400f), 	// 両手剣(間接打撃)
	};
	/// <summary>
	/// In each product, the right-hand Y rotation applies first, then the tilt about X.
	/// </summary>
	private static Quaternion[]       WeaponRotationTable = new Quaternion[] { 
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(60f, Vector3.up), // 片手剣
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(-90f, Vector3.up), // 両手剣
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(60f, Vector3.up), // 槍
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(50f, Vector3.up), // 暗黒剣
		Quaternion.AngleAxis( 90f, Vector3.right) * Quaternion.AngleAxis(120f, Vector3.up),// スパナ
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(40f, Vector3.up) // 両手剣(間接打撃)
	};

	/// <summary>
	/// True only in EQUIPMENT mode when both weapons exist and their uwId values differ. A null on
	/// either side counts as no change.
	/// </summary>
	private bool IsModifyWeapon()
	{
		if (mMode != MODE.EQUIPMENT) return false;
		if ((m_TempWeapon != null && m_EquipedWeapon != null && m_TempWeapon.uwId != m_EquipedWeapon.uwId))
		{
			return true;
		}
		return false;
	}

	public void OnCancelEvent()
	{
		// On a changed choice, Yes closes keeping the new weapon and No closes discarding it.
		// Either way the screen closes.
		if ( IsModifyWeapon() )
		{
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_WEAPON_CHANGE_CONFIRM), delegate(Dialog.Result sel) {
                if ( sel == Dialog.Result.Yes )
                {
                    Close(true);
                }
                else
                {
                    Close(false);
                }
			}  );
            return;
		}

		Close(false);
	}

    // OKボタンのボタン状態
    private void SetButtonOKEnable(bool bEnable)
    {
        // Each missing reference stops here and leaves the later parts untouched. For example,
        // without m_SpriteOKText, the button itself stays as it was.
        if (m_SpriteOK == null) return;

        m_SpriteOK.spriteName     = bEnable ? "btn_yes" : "btn_common2_disable";
        
        if (m_SpriteOKText == null) return;
        
        m_SpriteOKText.spriteName = bEnable ? "txt_ok" : "txt_ok_disable"; 

        if (m_ButtonOK == null) return;

        m_ButtonOK.enabled = bEnable;
        // The collider is toggled too, so a disabled OK also stops taking taps.
        m_ButtonOK.collider.enabled = bEnable;
    }


	/// <summary>
	/// Dispatches on the pressed button's GameObject name. Any other name is ignored.
	/// </summary>
	public void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
		case "Button Decide":
			ProcessEquipedWeapon(delegate() {
				Close(true);
			});
			break;
		case "Button Cancel":
			OnCancelEvent();
			break;
		}
	}

	public void UpdateMoney(int addMoney = 0)
	{
		// Shows the player's gold from global data with thousands separators.
		var gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;  

		//所有数更新
		m_LabelMoney.text = gold.ToString("#,0");
	}

	/// <summary>
	/// Destroys any earlier finger first, so at most one exists. The new one is loaded from
	/// Resources and placed at the target's origin.
	/// </summary>
	private UI_Finger CreateFinger( GameObject parent )
	{
		DestroyFinger();

		GameObject go = GameObject.Instantiate( Resources.Load("UI/Prefabs/UI_Finger") ) as GameObject;
		go.transform.parent        = parent.transform;
		go.transform.localScale    = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		m_Finger = go.GetComponent<UI_Finger>();
		return m_Finger;
	}

	private void DestroyFinger()
	{
		if( m_Finger != null )
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	/// <summary>
	/// In the equip tutorial with more than one row, the finger points at the second row until a
	/// different weapon is chosen, then at OK. In the enhance tutorial, it points at the last row
	/// until something is chosen. With too few rows the current finger is kept, and outside both
	/// tutorials it is removed.
	/// </summary>
	public void UpdateTutorialFinger()
	{
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial() 
		   && mMode == MODE.EQUIPMENT) // 武器装備
		{
			if( m_WeaponListItems.Count > 1 )
			{
				// 別の武器を選択していないならリストの2番目に、選択しているならOKボタンにかざす
				if (m_TempWeapon == null || m_TempWeapon == m_EquipedWeapon)
				{
					CreateFinger(m_WeaponListItems[1].gameObject);
				}
				else
				{
					CreateFinger(m_ButtonOK.gameObject);
				}
			}
		}
		else if(Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() 
		        && mMode == MODE.ENHANCE ) // 武器強化
		{
			if( m_WeaponListItems.Count > 0 )
			{
				// 選択していないならリスト末尾にかざす
				if (m_TempWeapon == null)
				{
					UI_WeaponEditListItem item = null;
					if (m_WeaponListItems.Count > 0)
					{
						item = m_WeaponListItems[m_WeaponListItems.Count - 1];
					}
					if (item != null)
					{
						CreateFinger(item.gameObject);
					}
				}
				// 選択しているならOKボタンに
				else
				{
					CreateFinger(m_ButtonOK.gameObject);
				}
			}
		}
		else
		{
			DestroyFinger();
		}
	}
}
