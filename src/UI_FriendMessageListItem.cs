/*
 * Fills one message row with the relative post time, level, text and sender name, and adds a unit
 * icon loaded from Resources under m_UnitIconParent. The list reads GetBalloonHeight to stack rows
 * and calls OpenTween to scale the icon and message box in from zero. CreateItem must run first,
 * since it creates the icon that OpenTween animates.
 */
using UnityEngine;
using System;
using System.Globalization;

public class UI_FriendMessageListItem : MonoBehaviour {
	[SerializeField] UILabel m_CreatedAt;
	[SerializeField] UILabel m_LevelLabel;
	[SerializeField] UILabel m_MessageLabel;
	[SerializeField] UILabel m_NameLabel;
	[SerializeField] UISprite m_BalloonSprite;
	[SerializeField] GameObject m_MessageBox;
	[SerializeField] GameObject m_UnitIconParent;

	public UnitModel.Param m_Unit;
	public MessageInfo m_MessageInfo;


	//Unit
	UI_UnitListItem			m_UnitListItem;

	public System.Action<UI_FriendList, int> m_RequestNextPageItems;

	public void CreateItem(MessageInfo messageInfo, UnitModel.Param unit) {
		m_MessageInfo = messageInfo;
		m_Unit = unit;

		// created_at
		DateTime nowTime = DateTime.Now;
		// createdAt must match this exact format or ParseExact throws, and the gap is measured
		// against local time.
		DateTime createTime = DateTime.ParseExact(messageInfo.createdAt,"yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture);
		TimeSpan ts = new TimeSpan( nowTime.Ticks - createTime.Ticks );
		int totalSecond = (int)ts.TotalSeconds;
		// Shows the largest whole unit: 90000 s gives 1日前, 5400 s gives 1時間前 and 59 s gives 最近. A
		// createdAt in the future gives negative counts and ends at 最近.
		int fromDate = Mathf.FloorToInt(totalSecond/(24*60*60));
		if(fromDate > 0) {
			m_CreatedAt.text = fromDate.ToString()+"日前";
		}else{
			int fromHour = Mathf.FloorToInt(totalSecond/(60*60));
			if(fromHour > 0) {
				m_CreatedAt.text = fromHour.ToString()+"時間前";
			}else{
				int fromMinute = Mathf.FloorToInt(totalSecond/(60));
				if(fromMinute > 0) {
					m_CreatedAt.text = fromMinute.ToString()+"分前";
				}else{
					m_CreatedAt.text = "最近";
				}
			}
		}

		m_LevelLabel.text = "Lv."+messageInfo.level.ToString();

		m_MessageLabel.text = messageInfo.message;

		m_NameLabel.text = messageInfo.name;

		// Create Unit Icon.
		GameObject				iconObj			= Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		iconObj.transform.parent		= m_UnitIconParent.transform;
		iconObj.transform.localScale		= Vector3.one;
		iconObj.transform.localPosition		= Vector3.zero;

		m_UnitListItem					= iconObj.GetComponent<UI_UnitListItem>();
		m_UnitListItem.Open( m_Unit, UI_UnitListItem.ParamShowType.None, false );
	}

	public int GetBalloonHeight() {
		return m_BalloonSprite.height;
	}

	public void OpenTween(int delayIndex) {
		float scaleTime = 0.25f;
		float scaleTime2 = 0.5f;
		// Rows cascade with 0.05 s of delay per index. The box starts 0.1 s after the icon and
		// grows for twice as long.
		float delay = 0.05f*delayIndex;

		iTween.ScaleFrom(m_UnitListItem.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", scaleTime,
			"delay", delay
		));

		// メッセージボックス
		iTween.ScaleFrom(m_MessageBox.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", scaleTime2,
			"delay", delay + 0.1f
		));
	}
}
