/*
 * Fills a deck summary with one unit item per hand unit under the matching slot parent, one item
 * for the helper unit, and the leader and helper leader-skill texts. Items are created from a
 * prefab the first time they are needed and reused when Open is called again. Every item opens the
 * unit detail menu when clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_DeckListItem : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> m_HandUnitListItemParents;
	private List<UI_UnitListItem> m_HandUnitListItems = new List<UI_UnitListItem>();

	[SerializeField]
	private GameObject m_FriendUnitListItemParents;
	private UI_UnitListItem m_FriendUnitListItems;


	[SerializeField]
	private UILabel m_LeaderSkillName;
	[SerializeField]
	private UILabel m_LeaderSkillDescription;

	[SerializeField]
	private UILabel m_FriendSkillName;
	[SerializeField]
	private UILabel m_FriendSkillDescription;
	[SerializeField]
	private UILabel m_FriendSkillCaution;

	public void Open(DeckModel.Param deck, HelperInfo helperInfo, GameObject unitDetailParent)
	{
		Action<UI_UnitListItem> OnClick = (item) =>
		{
			Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
		};

		// Pairs each hand unit with its index, so the index can pick both the cached item and the
		// slot parent.
		var unitTables = deck.HandUnits.Select((v, i) => new { v, i }).ToList();
		foreach (var table in unitTables)
		{
			UI_UnitListItem item = null;
			// New items are appended in index order, so an index at or past Count means this slot
			// has no item yet.
			if (table.i >= this.m_HandUnitListItems.Count)
			{
				// A hand unit whose index has no slot parent gets no item and is not shown.
				if (table.i < m_HandUnitListItemParents.Count)
				{
					var frindObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
					frindObj.transform.parent = m_HandUnitListItemParents[table.i].transform;
					frindObj.transform.localScale = Vector3.one;
					frindObj.transform.localPosition = Vector3.zero;

					item = frindObj.GetComponent<UI_UnitListItem>();
					this.m_HandUnitListItems.Add(item);
				}
			}
			else
			{
				item = m_HandUnitListItems[table.i];
			}

			if (item != null)
			{
				item.Open(table.v, UI_UnitListItem.ParamShowType.None, false);
				item.m_OnClick = OnClick;
			}
		}

		if (m_FriendUnitListItems == null)
		{
			var frindObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			frindObj.transform.parent = this.m_FriendUnitListItemParents.transform;
			frindObj.transform.localScale = Vector3.one;
			frindObj.transform.localPosition = Vector3.zero;

			this.m_FriendUnitListItems = frindObj.GetComponent<UI_UnitListItem>();
		}
		m_FriendUnitListItems.Open(helperInfo.Unit, UI_UnitListItem.ParamShowType.None, false);
		m_FriendUnitListItems.m_OnClick = OnClick;

		var units = deck.HandLeaderUnit;
		m_LeaderSkillName.text = units.Card.LeaderSkillName;
		m_LeaderSkillDescription.text = units.Card.LeaderSkillDescription;

		// When the helper is not followed, the helper skill name is hidden and a caution label is
		// shown instead; the description label is not changed in this branch.
		if (!helperInfo.following)
		{
			m_FriendSkillName.gameObject.SetActive(false);
			m_FriendSkillCaution.gameObject.SetActive(true);
		}
		else
		{
			m_FriendSkillName.text = helperInfo.Unit.Card.LeaderSkillName;
			m_FriendSkillDescription.text = helperInfo.Unit.Card.LeaderSkillDescription;
			m_FriendSkillName.gameObject.SetActive(true);
			m_FriendSkillCaution.gameObject.SetActive(false);
		}
	}
}
