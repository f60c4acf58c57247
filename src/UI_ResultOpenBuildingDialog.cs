/*
 * Shows a dialog listing unlocked buildings. Open keeps onClose; with an empty list it calls
 * onClose at once and shows nothing. Otherwise it adds one list item per entry, stacked downward,
 * sizes the background to fit and scales the dialog in. Close scales the dialog out, clears the
 * collider sprite's colour and calls onClose once.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ResultOpenBuildingDialog : MonoBehaviour
{
	[SerializeField] private UIButton m_Button;
	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] private UISprite m_SpriteBGColider;
	[SerializeField] private GameObject m_DialogObj;
	[SerializeField] private GameObject m_PlaceList;
	private System.Action m_OnClose;

	public void Open(List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos, System.Action onClose)
	{
		m_OnClose = onClose;

		if (messageInfos.Count == 0) {
			if (m_OnClose != null)
			{
				m_OnClose();
			}
			return;
		}
		int i = 0;
		foreach (var info in messageInfos)
		{
			var objItem = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingListItem")) as GameObject;
			var item = objItem.GetComponent<UI_ResultOpenBuildingListItem>();
			item.transform.parent = m_PlaceList.transform;
			// Each item sits 120 units below the previous one.
			item.transform.localPosition = m_ListItemMargin * i;
			item.transform.localScale = Vector3.one;
			item.SetItem(info);
			i++;
		}

		// The height is 240 plus 120 per item, so 3 items give 600.
		m_SpriteBG.height = 240 + (int)Mathf.Abs(m_ListItemMargin.y * i);

		iTween.ScaleFrom(m_DialogObj, iTween.Hash("scale", Vector3.zero, "isLocal", true, "time", 0.5f, "delay", 0f, "oncomplete", (System.Action)(()=>
		{
		})));
	}

	public void Close()
	{
		iTween.ScaleTo(m_DialogObj, iTween.Hash("scale", Vector3.zero, "isLocal", true, "time", 0.25f, "delay", 0f, "oncomplete", (System.Action)(()=>
		{
		})));

		m_SpriteBGColider.color = Color.clear;

		if (m_OnClose != null)
		{
			// The field is cleared before the call so a second Close does not call the callback
			// again.
			var onClose = m_OnClose;
			m_OnClose = null;
			onClose();
		}
	}

	private Vector3 m_ListItemMargin = Vector3.down * 120f;

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button OK":
				Close();
			break;
		}
	}
}
