/*
 * The part of UI_Area that fills the location's quest list: UpdateQuestList lists, for every quest
 * of the current location that is not locked (in the order of the list), the story before it, the
 * quest, and, once the quest is cleared, the story after it (a story only where the quest has
 * one). A quest item leads to the helper list for that quest; a story item plays its talk, reports
 * it read and lists the quests again.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class UI_Area : UIController
{
	void UpdateQuestList()
	{
		foreach( UI_QuestListItem item in m_LocationInfo.m_QuestListItems )
		{
			Destroy( item.gameObject );
		}
		m_LocationInfo.m_QuestListItems.Clear();
		Util.ClearPanelScroll( m_LocationInfo.m_QuestList, Vector3.zero );

		int locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
		List<QuestModel.Param> quests = m_LocationInfo.m_Quests.FindAll( q => q.locationId == locationId && q.QuestStatus != QuestModel.Param.Status.Lock );

		foreach( QuestModel.Param quest in quests )
		{
			if( !string.IsNullOrEmpty( quest.beforeTalkEventName ) )
			{
				AddQuestListTalkItem( quest, UI_QuestListItem.ItemType.BeforeTalk );
			}

			UI_QuestListItem questItem = CreateQuestListItem( "UI/Prefabs/UI_QuestListItem" ).GetComponent<UI_QuestListItem>();
			questItem.m_ItemType = UI_QuestListItem.ItemType.Quest;
			questItem.Open( quest, quest.name, OnSelectQuestListItem );
			m_LocationInfo.m_QuestListItems.Add( questItem );

			if( quest.IsCleared && !string.IsNullOrEmpty( quest.afterTalkEventName ) )
			{
				AddQuestListTalkItem( quest, UI_QuestListItem.ItemType.AfterTalk );
			}
		}
	}

	GameObject CreateQuestListItem( string prefabPath )
	{
		GameObject go = Instantiate( Resources.Load( prefabPath ) ) as GameObject;
		go.transform.parent         = m_LocationInfo.m_QuestList.transform;
		go.transform.localScale     = Vector3.one;
		go.transform.localPosition  = Vector3.up * 160.0f + Vector3.down * 190.0f * m_LocationInfo.m_QuestListItems.Count;
		return go;
	}

	void AddQuestListTalkItem( QuestModel.Param quest, UI_QuestListItem.ItemType type )
	{
		UI_QuestListTalkItem talkItem = CreateQuestListItem( "UI/Prefabs/UI_QuestListTalkItem" ).GetComponent<UI_QuestListTalkItem>();
		talkItem.Open( quest, quest.name, type, OnSelectQuestListTalkItem );
		m_LocationInfo.m_QuestListItems.Add( talkItem );
	}

	// クエストを選んだらヘルパー選択へ
	void OnSelectQuestListItem( UI_QuestListItem item )
	{
		Singleton<GlobalDataManager>.I.m_CurrentQuest = item.m_Quest;
		m_CurrentQuestCode = item.m_QuestCode;
		m_FriendInfo.m_HelperInfos = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.friends;
		ChangePlace( Place.Friend );
	}

	// 会話を再生して既読を送り、一覧を作り直す
	void OnSelectQuestListTalkItem( UI_QuestListTalkItem item, string talkName )
	{
		Singleton<UIManager>.I.CommonUI.OpenTalk( talkName, gameObject, () =>
		{
			SendTalkReadModel( item, talkName, () =>
			{
				if( item.m_ItemType == UI_QuestListItem.ItemType.BeforeTalk ) {
					item.m_Quest.beforeRead = 1;
				}
				else {
					item.m_Quest.afterRead = 1;
				}
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk( talkName );

				UpdateQuestList();
				m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode( m_LocationInfo.m_ShowParamIndex );
			});
		});
	}
}
