using UnityEngine;
using System;

public class UI_QuestListTalkItem : UI_QuestListItem
{
	Action<UI_QuestListTalkItem, string> m_OnButton;
	string m_TalkName;

	#region Property
	public string TalkName
	{
		get
		{
			return m_TalkName;
		}
	}

	public bool IsNew
	{
		get
		{
			return m_IsNew;
		}
		
		set
		{
			m_IsNew = value;
		}
	}
	#endregion

	void OnEnable()
	{
		NewAnimation();
	}

	public void Open(QuestModel.Param quest, string questCode, ItemType type, Action<UI_QuestListTalkItem, string> onButton = null)
	{
		m_Quest = quest;
		m_QuestCode = questCode;
		m_OnButton = onButton;

		m_ButtonBG.collider.enabled = m_ButtonBG.isEnabled = (m_OnButton == null) ? false : true;

		m_ItemType = type;
		m_LabelQuestCode.text = m_QuestCode;

		if (m_ItemType == ItemType.BeforeTalk)
		{
			m_LabelName.text = quest.beforeTalkEventNameTitle;
			m_TalkName = quest.beforeTalkEventName;

			m_IsNew = quest.beforeRead == 0;
		}
		else if (m_ItemType == ItemType.AfterTalk)
		{
			m_LabelName.text = quest.afterTalkEventNameTitle;
			m_TalkName = quest.afterTalkEventName;

			m_IsNew = quest.afterRead == 0;
		}
		else
		{
			m_LabelName.text = String.Empty;
			m_TalkName = String.Empty;

			m_IsNew = false;
		}

		bool isClear = false;

		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(isClear);

		m_SpriteGateway.gameObject.SetActive(false);

		NewAnimation();
	}

	public override void ChangeViewMode(ViewMode mode)
	{
	}

	void OnButton(GameObject buttonObj)
	{
        switch (buttonObj.name)
		{
		default:
			if (m_OnButton != null)
			{
				m_OnButton(this, m_TalkName);
			}
		    break;
		}
	}
}
