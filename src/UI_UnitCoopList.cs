/*
 * Unit selection list used to pick a single unit. Awake places one list item prefab in every slot.
 * Open clears all selections, puts the given unit in slot 0, opens the base list over the current
 * deck's units, and passes only slot 0 back to the caller. Deck numbering and deck switching are
 * empty overrides here. The sort settings use the same saved fields as the deck edit list.
 */
using System;
using System.Linq;
using UnityEngine;

public class UI_UnitCoopList : UI_UnitSelectList
{
	#region method
	protected override void Awake()
	{
		base.Awake();

		// Pairs each slot with its index. The item is placed one unit back along z from the slot.
		var map = m_SlotUnits.Select((v, i) => new { go = v, index = i });
		foreach (var x in map) 
		{
			const string PREFAB_M = "UI/Prefabs/UI_UnitListItemMP";
			
			GameObject prefab = Instantiate(Resources.Load(PREFAB_M)) as GameObject;
			prefab.transform.parent = m_SlotUnits[x.index].transform;
			prefab.transform.localScale = Vector3.one;
			prefab.transform.localPosition = Vector3.back;
			
			UI_UnitListItem item = prefab.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[x.index] = item;
		}
	}

	public void Open(UnitModel.Param unit, System.Action<UnitModel.Param> onClose)
	{
		// Every selection entry is cleared before slot 0 is seeded.
		var sel = m_SelectUnits.Select((v, i) => new { unit = v, index = i });
		foreach (var x in sel) {
			m_SelectUnits[x.index] = null;
		}
		m_SelectUnits[0] = unit;
		
		// If the base passes a null array, onClose receives null. Otherwise it receives the unit
		// in slot 0.
		Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, delegate(UnitModel.Param based, UnitModel.Param[] selectUnits){
			if (onClose != null)
			{
				if (selectUnits == null) {
					onClose(null);
				} else {
					onClose(selectUnits[0]);
				}
			}
		});
	}
	
	protected override float GetPlayerScale() { return 2.0f; }

	/// <summary>
	/// Every index returns the same fixed position.
	/// </summary>
	public override Vector3 GetDeckCharaPos(int index)
	{
		return new Vector3(-1.0f, -0.5f, -18.0f);
	}
	
	/// <summary>
	/// Always reports the selection as valid.
	/// </summary>
	protected override bool IsValidUnits()
	{
		return true;
	}

	protected override void SetDeckNo(int deckNo)
	{
	}
	
	protected override void ChangeDeck(int deckNo)
	{
	}
	
	#endregion
	
	#region delegate
	/// <summary>
	/// Reads and writes the same saved sort fields as UI_UnitEditList, so a sort chosen in one list
	/// applies to the other.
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
