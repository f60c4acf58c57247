/*
 * Party editing list. Slot 0 uses a different item prefab from the other slots. It shows the party
 * number and the total SP and cost against the player's max cost, and disables OK while the total
 * cost is over the max. Switching decks or cancelling asks for confirmation when the selection
 * differs from the current deck's hand units. Tapping an item opens a shared unit menu. That menu
 * can hand off to weapon edit or the soul tree through callbacks, and Resume redraws the list on
 * return.
 */
using System;
using System.Linq;
using UnityEngine;

public class UI_UnitEditList : UI_UnitSelectList
{
	#region serialize
	[SerializeField]	protected	UILabel	m_LabelParty;
	[SerializeField]	protected	UILabel	m_LabelTotalSP;
	[SerializeField]	protected	UILabel	m_LabelTotalCost;
	[SerializeField]	protected	UILabel	m_LabelMaxCost;
	[SerializeField]	protected	UI_UnitMenu	m_UnitMenu;
	#endregion

	
	#region callbacks
	public Action<UnitModel.Param, Action> m_OpenSoulTree;
	public Action<UnitModel.Param, Action> m_OpenWeaponEdit;
	#endregion
	
	#region method
	protected override void Awake()
	{
		base.Awake();

		var map = m_SlotUnits.Select((v, i) => new { go = v, index = i });
		foreach (var x in map) 
		{
			// Slot 0 uses the MM prefab and every other slot uses the M prefab.
			string path = (x.index == 0) ? "UI/Prefabs/UI_UnitListItemMM" : "UI/Prefabs/UI_UnitListItemM";
			
			GameObject prefab = Instantiate(Resources.Load(path)) as GameObject;
			prefab.transform.parent = m_SlotUnits[x.index].transform;
			prefab.transform.localScale = Vector3.one;
			prefab.transform.localPosition = Vector3.back;
			
			UI_UnitListItem item = prefab.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[x.index] = item;
		}
		
		{
			// One shared unit menu is created under this object, replacing any serialized
			// reference. It stays hidden until an item is clicked.
			GameObject prefab				= Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
			prefab.transform.parent			= base.transform;
			prefab.transform.localScale		= Vector3.one;
			prefab.transform.localPosition	= Vector3.zero;

			m_UnitMenu		= prefab.GetComponent<UI_UnitMenu>();
			m_UnitMenu.gameObject.SetActive(false);
		}
	}

	protected override void SetDeckNo(int deckNo)
	{
		base.SetDeckNo(deckNo);

		// Shows the saved deck number plus one, so saved 0 appears as "1".
		m_LabelParty.text = (Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo + 1).ToString();
	}

	protected override void ChangeDeck(int deckNo)
	{
		// An unchanged party switches decks at once. A changed party asks first, and answering No
		// leaves the current deck.
		bool is_changed = IsDeckChanged();

		if (is_changed) 
		{
			string message_body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_SWITCH_CHANGE_CONFIRM);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message_body, delegate(Dialog.Result sel) {
				if (sel == Dialog.Result.Yes) { base.ChangeDeck(deckNo); }
			});
		}
		else 
		{
			base.ChangeDeck(deckNo);
		}
	}

	protected override void UpdateSelectItems()
	{
		base.UpdateSelectItems();

		// Empty slots are skipped. For example, costs 10 and 12 with max 20 give a total of 22, so
		// the label turns red and OK is disabled.
		int total_sp = 0;
		int total_cost = 0;
		int max_cost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
		foreach (UnitModel.Param unit in m_SelectUnits) 
		{
			if (unit != null) {
				total_sp += unit.Card.sp;
				total_cost += unit.Card.cost;
			}
		}
		
		m_LabelTotalSP.text = total_sp.ToString();
		m_LabelTotalCost.text = total_cost.ToString();
		m_LabelMaxCost.text = max_cost.ToString();
		bool over_cost = (total_cost > max_cost);
		m_LabelTotalCost.color = over_cost ? Color.red : Color.white;
		
		// This step can only turn OK off. If the base already disabled it, it stays disabled. The
		// collider follows the button state so taps are blocked too.
		m_ButtonOK.isEnabled
			= (m_ButtonOK.isEnabled == false) ? false : (over_cost == false);
		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled;
	}

	/// <summary>
	/// Same cost sum as UpdateSelectItems without touching the UI. A total equal to the max counts
	/// as valid.
	/// </summary>
	protected bool IsValidCost()
	{
		int total_cost = 0;
		int max_cost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
		foreach (UnitModel.Param unit in m_SelectUnits) 
		{
			if (unit != null) {
				total_cost += unit.Card.cost;
			}
		}

		return (total_cost <= max_cost);
	}
	
	/// <summary>
	/// Only rejects a unit that is already selected. Cost is not checked at selection time.
	/// </summary>
	protected override Error IsSelectableItem(UI_UnitListItem item)
	{
		if (IsSelectedUnitItem(item) == true)
		{
			return Error.AlreadySelected;
		}
		return Error.None;
	}
	
	/// <summary>
	/// Compares each slot with the hand unit at the same index by ucId and stops at the first
	/// difference. An empty slot past the party length counts as unchanged. For example, party
	/// [A,B,C] against selection [A,B,null] counts as changed at index 2.
	/// </summary>
	private bool IsDeckChanged()
	{
		bool	is_changed		= false;

		if( m_SelectUnits.Length > 0 )
		{
			var	party		= Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

			var map = m_SelectUnits.Select((v, i) => new { unit = v, index = i });
			foreach (var x in map) 
			{
				if( x.unit == null )
				{
					if(x.index >= party.Count )
					{	// もともと空
						continue;
					}
					else
					{
						is_changed	= true;
						break;
					}
				}
				else
				{
					if (x.index >= party.Count) 
					{
						is_changed = true;
						break;
					}
					else if (x.unit.ucId != party[x.index].ucId) 
					{
						is_changed = true;
						break;
					}
				}
			}

		}

		return is_changed;
	}

	public void OnCancelEvent()
	{
		// When over cost, Yes closes with false. When under cost with changes, Yes closes with
		// true and No still closes with false. With no changes, it closes with false directly.
		if (IsValidCost() == false) 
		{
			string message_body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_COSTOVER_BACK);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message_body, delegate(Dialog.Result sel){
				if( sel == Dialog.Result.Yes )
				{
					Close(false);
				}
			});
		}
		else 
		{
			bool	is_changed		= IsDeckChanged();
			
			if( is_changed )
			{
				string	message_body		= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_CHANGE_CONFIRM);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message_body, delegate(Dialog.Result sel){
					Close(sel == Dialog.Result.Yes);
				});
			}
			else
			{
				Close(false);
			}
		}
	}

	public override void OnButtonEvent(string message)
	{
		switch (message) 
		{
		// Only Cancel is intercepted. Every other button message goes to the base.
		case "Button Cancel": OnCancelEvent(); break;
		default: base.OnButtonEvent(message); break;
		}
	}
	
	#endregion
	#region button event
	
	protected override void OnClickItem(UI_UnitListItem item)
	{
		// The weapon and soul-tree handlers do nothing, leaving the menu open, when their callback
		// is unset. Otherwise they hide the menu and this screen and pass Resume as the return
		// action.
		Action< UI_UnitMenu >	close			= delegate(UI_UnitMenu menu)
		{
			menu.gameObject.SetActive( false );
		};

		Action<UI_UnitMenu>		openWeapon		= delegate(UI_UnitMenu menu)
		{
			if(m_OpenWeaponEdit != null)
			{
				menu.gameObject.SetActive(false);
				HideObjects();
				m_OpenWeaponEdit(item.m_Unit, Resume);
			}
		};
		
		Action<UI_UnitMenu>		openSoulTree	= delegate(UI_UnitMenu menu)
		{
			if(m_OpenSoulTree != null)
			{
				menu.gameObject.SetActive(false);
				HideObjects();
				m_OpenSoulTree(item.m_Unit, Resume);
			}
		};
		// The callbacks are reassigned on every click, so the menu always acts on the item most
		// recently tapped.
		m_UnitMenu.gameObject.SetActive(true);
		m_UnitMenu.m_OnClickWeaponChange		= openWeapon;
		m_UnitMenu.m_OnClickShowEnhanceTree		= openSoulTree;
		m_UnitMenu.m_OnClose					= close;
		m_UnitMenu.Open(item.m_Unit);
	}

	// 武器変更・ソウルボードから戻ったとき: 隠したキャラと一覧を表示し直す (ユニットの値が変わっている)
	protected void Resume()
	{
		ShowObjects();
		// Selections are refreshed first so the totals and OK state are recomputed, then the stock
		// list is redrawn.
		UpdateSelectItems();
		UpdateStockItems(false);
	}
		
	#endregion
	
	#region delegate
	/// <summary>
	/// These are the same saved sort fields as the coop list, so both lists share one sort setting.
	/// </summary>
	protected override ConfigModel.Param.SortType SortType 
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort.unitEditType; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort.unitEditType = value; }
	}
	
	protected override ConfigModel.Param.SortOrder SortOrder
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort.unitEditOrder; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort.unitEditOrder = value; }
	}
	
	protected override UI_UnitListItem.ParamShowType SelectItemShowType
	{ 
		get { return UI_UnitListItem.ParamShowType.ALL; }
	}
	#endregion


}
