/*
 * Fills one quest list entry from either a normal quest or a co-op quest and keeps a looping "new"
 * badge animation running. Either Open overload stores the quest, wires the tap callback, writes
 * the labels, toggles the new and cleared badges, and then starts the badge animation.
 * ChangeViewMode switches between the name page and the sub-mission page. Taps reach OnButton,
 * which hands the item back through the callback stored by Open.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_QuestListItem : MonoBehaviour
{
	[SerializeField] protected UIButton m_ButtonBG;

	[SerializeField] protected UISprite m_SpriteNewBG;
	[SerializeField] protected UISpriteAnimation m_SpriteNewShine;
	[SerializeField] protected UISprite m_SpriteClearBG;
	[SerializeField] protected UISprite m_SpriteSecretBG;

	[SerializeField] protected UISprite m_SpriteGateway;

	// すべてのページが持つオブジェクト
	[SerializeField] protected GameObject m_PageName;
	[SerializeField] protected GameObject m_PageSubMissionIcon;

	// サブミッションモードのページが持つオブジェクト
	[SerializeField] protected GameObject m_PageSubMissionDetail;

	// クエストモードのページが持つオブジェクト
	[SerializeField] protected GameObject m_PageMainMissionDetail;

	[SerializeField] protected UILabel m_LabelQuestCodeHeader;
	[SerializeField] protected UILabel m_LabelQuestCode;
	[SerializeField] protected UILabel m_LabelDifficulty;
	[SerializeField] protected UILabel m_LabelName;
	[SerializeField] protected UILabel m_LabelBattlePoint;

	// メインミッション
	[SerializeField] protected UILabel m_LabelMainMission;

	// サブミッション
	[SerializeField] protected List<UISprite> m_SpriteSubMissions;
	[SerializeField] protected List<UISprite> m_SpriteSubMissionsShines;

	// サブミッションモードでのサブミッション
	[SerializeField] protected List<UISprite> m_SpriteSubMissionsFromSubMissionDetail;
	[SerializeField] protected List<UISprite> m_SpriteSubMissionsFromSubMissionDetailShaines;

	[SerializeField] protected List<UILabel> m_LabelSubMissions;

	[SerializeField] protected UILabel m_LabelCampaign;

	/// <summary>
	/// Set by callers; nothing in this class reads it.
	/// </summary>
	public ItemType m_ItemType;

	public enum ItemType
	{
		Quest,
		BeforeTalk,
		AfterTalk,
		ProgressTalk,
	}

	public enum ViewMode
	{
		Name,
		SubMission,

		Max
	}

	public bool m_hasOpen;
	public QuestModel.Param m_Quest;
	public CoopQuestModel.Quest m_CoopQuest;
	public string m_QuestCode;

	private Action<UI_QuestListItem> m_OnButton;
	protected bool m_IsNew = false;

	/// <summary>
	/// Restarts the badge animation whenever the item becomes active again, using the m_IsNew value
	/// left by the last Open.
	/// </summary>
	private void OnEnable()
	{
		NewAnimation();
	}

	// 通常の通信クエストを開く
	public void Open(QuestModel.Param quest, string questCode, Action<UI_QuestListItem> onButton = null)
	{
		m_Quest = quest;
		m_QuestCode = questCode;

		m_OnButton = onButton;
		// The collider and the button state are set together, so the entry can only be tapped when
		// a callback was given.
		m_ButtonBG.collider.enabled = m_ButtonBG.isEnabled = (m_OnButton != null);

		m_LabelQuestCode.text = m_QuestCode;
		m_LabelName.text = quest.name;

		m_LabelMainMission.text = string.Format("クリア条件: {0}", quest.clearRequirement);

		m_LabelCampaign.text = quest.campaignDesc;

		var subMissions = quest.SubMissions;

		// サブミッションのクリア状況
		foreach (var mh in m_SpriteSubMissions.Select((v, i) => new { v, i }))
		{
			mh.v.spriteName = subMissions[mh.i].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
		}

		// サブミッションの光るエフェクト
		foreach (var mh in m_SpriteSubMissionsShines.Select((v, i) => new { v, i }))
		{
			mh.v.gameObject.SetActive(subMissions[mh.i].IsCleared);
		}

		// サブミッションモードでもサブミッションのクリア状況を反映させる
		foreach (var mh in m_SpriteSubMissionsFromSubMissionDetail.Select((v, i) => new { v, i }))
		{
			mh.v.spriteName = subMissions[mh.i].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
		}

		// サブミッションモードでもサブミッションのクリア状況を反映させる
		foreach (var mh in m_SpriteSubMissionsFromSubMissionDetailShaines.Select((v, i) => new { v, i }))
		{
			mh.v.gameObject.SetActive(subMissions[mh.i].IsCleared);
		}

		// サブミッション名を表示する
		foreach (var mh in m_LabelSubMissions.Select((v, i) => new { v, i }))
		{
			mh.v.text = subMissions[mh.i].name.Replace("\n", string.Empty);
		}

		// A normal quest counts as cleared through its own IsCleared, while the co-op overload
		// works it out from the status values.
		m_IsNew = (quest.QuestStatus == QuestModel.Param.Status.New);
		var isCleared = quest.IsCleared;

		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(isCleared);

		m_SpriteGateway.gameObject.SetActive(false);

		NewAnimation();
	}

	//協力クエストなら
	public void Open(CoopQuestModel.Quest quest, Action<UI_QuestListItem> onButton = null)
	{
		// Only these four fields are copied, so callers that read m_Quest after a co-op Open get a
		// partial Param. m_QuestCode is left as it was.
		var questParam = new QuestModel.Param
			{
				questId = quest.questId,
				locationId = quest.listId,
				name = quest.name,
				clearRequirement = quest.clearRequirement,
			};
		m_Quest = questParam;
		m_CoopQuest = quest;

		m_OnButton = onButton;
		m_ButtonBG.collider.enabled = m_ButtonBG.isEnabled = (m_OnButton != null);
		m_LabelName.text = quest.name;
		m_LabelBattlePoint.transform.parent.gameObject.SetActive(true);
		m_LabelBattlePoint.text = string.Format("{0} pt", quest.teamBp.ToString());

		m_LabelMainMission.text = string.Format("クリア条件: {0}", quest.clearRequirement);

		m_LabelCampaign.text = string.Empty;

		// Co-op entries hide the sub-mission icons and the quest code, and they show the battle
		// points, difficulty and gateway sprite instead.
		m_PageSubMissionIcon.gameObject.SetActive(false);
		m_LabelQuestCodeHeader.gameObject.SetActive(false);
		m_LabelQuestCode.gameObject.SetActive(false);

		var dif = string.Empty;
		// Builds one star per difficulty level, so a difficulty of 3 gives "★★★" and a difficulty
		// of 0 or less leaves the label empty.
		for (int i = 0; i < quest.difficulty; i++)
			dif += "★";
		m_LabelDifficulty.gameObject.SetActive(true);
		m_LabelDifficulty.text = dif;

		m_SpriteGateway.gameObject.SetActive(true);

		m_IsNew = (quest.QuestStatus == QuestModel.Param.Status.New);
		// Both the partial and the full clear status show the cleared badge.
		var isCleared = (quest.QuestStatus == QuestModel.Param.Status.ClearedHalfway || quest.QuestStatus == QuestModel.Param.Status.ClearedComplete);

		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(isCleared);

		NewAnimation();
	}

	/// <summary>
	/// Does nothing unless the last Open marked the quest as new.
	/// </summary>
	public void NewAnimation()
	{
		if (m_IsNew)
		{
			NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
		}
	}

	/// <summary>
	/// Starts a loop that squashes the object to (1.25, 0.5, 1) and springs it back to normal size
	/// over 0.75s. It then resets the sprite animation, waits 1.75s, snaps back to the squashed
	/// scale in 0.01s and calls itself again, so one cycle takes about 2.5s.
	/// </summary>
	public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
	{
		// Stops any earlier tween with the same name, so calling this twice does not stack two
		// loops on the object.
		iTween.StopByName(obj, "NewAnimation");

		var startScale = new Vector3(1.25f, 0.5f, 1f);
		System.Action repeatFunc = () =>
		{
			spriteAnimation.Reset();
			System.Action eventFunc = () =>
				{
					NewAnimation(obj, spriteAnimation);
				};
			iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", startScale, "islocal", true, "time", 0.01f, "delay", 1.75f, "oncomplete", eventFunc));
		};

		obj.transform.localScale = startScale;
		iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", Vector3.one, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", repeatFunc));
	}

	/// <summary>
	/// Name mode shows the name, main mission and sub-mission icon pages. SubMission mode shows
	/// only the sub-mission detail page, and Max hides all four.
	/// </summary>
	public virtual void ChangeViewMode(ViewMode mode)
	{
		m_PageName.gameObject.SetActive(mode == ViewMode.Name);
		m_PageMainMissionDetail.gameObject.SetActive(mode == ViewMode.Name);
		m_PageSubMissionIcon.gameObject.SetActive(mode == ViewMode.Name);

		m_PageSubMissionDetail.gameObject.SetActive(mode == ViewMode.SubMission);
	}

	private void OnButton(GameObject buttonObj)
	{
		// Every button name falls to the default branch, so any button on the item forwards the
		// tap.
		switch (buttonObj.name)
		{
			default:
			if (m_OnButton != null)
			{
				m_OnButton(this);
			}
			break;
		}
	}
}
