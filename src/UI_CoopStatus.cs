/*
 * Lists the other coop players as stacked status rows under this object. Open activates the object
 * and builds one row per occupied slot, skipping the local player, and Close destroys the rows. A
 * row that reports its player has left is removed through RemoveItem, which slides the remaining
 * rows up to close the gap.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_CoopStatus : MonoBehaviour
{
	private const int ITEM_BASE_OFFSET = 235; // アイテム一つめの座標
	private const int ITEM_HEIGHT = 95;       // アイテムの高さ

	/// <summary>フレンド用装備アイテム</summary>
	[SerializeField]
	private List<UI_CoopStatusItem> m_CoopStatusItems = new List<UI_CoopStatusItem>();

	public void Init()
	{
		this.gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return this.gameObject.activeInHierarchy;
	}

	public void Open()
	{
		this.gameObject.SetActive(true);

		this.CreateItem();
	}

	/// <summary>アイテム作成</summary>
	private void CreateItem()
	{
		var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (!isCoop)
		{
			return;
		}

		int index = 0;
		foreach (var info in Singleton<CoopManager>.I.SlotList)
		{
			// クライアント情報がない場合は表示しない（スロットが空の場合も）
			if(info.clientInfo == null) { continue; }
			var client = info.clientInfo;

			// 自分自身の場合は表示しない
			if(client.accessId == Singleton<CoopManager>.I.GetLocalAccessId()) { continue; }

			var frindObj = Instantiate(Resources.Load("UI/Prefabs/UI_CoopStatusItem")) as GameObject;
			frindObj.transform.parent = this.gameObject.transform;
			frindObj.transform.localScale = Vector3.one;
			// Rows step downward by ITEM_HEIGHT: index 0 sits at y -235, 1 at -330 and 2 at -425,
			// and index counts only the rows actually shown.
			frindObj.transform.localPosition = Vector3.down * (ITEM_BASE_OFFSET + (ITEM_HEIGHT * index));

			var item = frindObj.GetComponent<UI_CoopStatusItem>();
			item.Owner = this;
			item.Open(client);

			this.m_CoopStatusItems.Add(item);

			index++;
		}
	}

	public void Close()
	{
		foreach (var frindItem in m_CoopStatusItems)
		{
			Destroy(frindItem.gameObject);
		}

		this.m_CoopStatusItems.Clear();
	}

	public void RemoveItem(UI_CoopStatusItem item)
	{
		Destroy(item.gameObject);
		m_CoopStatusItems.Remove(item);

		UpdateItemPositions();
	}

	private void UpdateItemPositions()
	{
		var index = 0;
		foreach (var item in m_CoopStatusItems)
		{
			// Uses the same layout rule as CreateItem, recomputed from list order, so removing the
			// first of three rows moves the other two to -235 and -330 over 0.5 seconds.
			var y = -(ITEM_BASE_OFFSET + ITEM_HEIGHT * index);
			iTween.MoveTo(item.gameObject, iTween.Hash("y", y, "islocal", true,"time",0.5f, "easetype", iTween.EaseType.linear));
			index++;
		}
	}
}
