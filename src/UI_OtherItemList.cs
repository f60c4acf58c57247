/*
 * Shows the player's items, limited to a fixed set of ids, in a four-column grid. Open destroys
 * the old rows and loads each matching item's image asynchronously. It then sorts the items by id
 * and builds one row per item, forwarding each row's push to OnPushItem. RefreshItems updates
 * existing rows in place after a shop purchase, and a load failure offers a retry or leads to the
 * fatal scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using App.Network;
using BaseParam = ItemModel.Param;

public class UI_OtherItemList : MonoBehaviour
{
	[SerializeField] private UIPanel m_PanelItemList = null;
	[SerializeField] private UILabel m_LabelItemNotFound = null;

	private List<BaseParam> m_Items = new List<BaseParam>();

	/// <summary>
	/// Grid layout: the row at row r, column c sits at offset + c×150 right + r×180 down. For
	/// example, index 5 is row 1, column 1, at (-75, 50, 0).
	/// </summary>
	private Vector3    m_ItemPosOffset = new Vector3(-225,230,0);
	private Vector3    m_ItemPosMarginX = Vector3.right * 150f;
	private Vector3    m_ItemPosMarginY = Vector3.down * 180f;
	private int        m_ItemColNum = 4;

	private List<UI_OtherItemListItem> m_ListItems = new List<UI_OtherItemListItem>();

	public Action<BaseParam> OnPushItem;

	/// <summary>
	/// Only these item ids appear in this list; every other item passed in is ignored.
	/// </summary>
	private static int[] OtherItemIds = { 300110, 300210, 300310, 300610, 400420, 500530 };
	public static bool IsOtherItem(int itemId)
	{
		return OtherItemIds.Contains(itemId);
	}

	public void Open(List<BaseParam> items)
	{
		m_Items = items;

		foreach (var item in m_ListItems)
		{
			Destroy(item.gameObject);
		}
		m_ListItems.Clear();

		// Rows are built in this callback once the images have loaded, so they can appear after
		// Open returns.
		LoadResouces((Dictionary<string, Texture2D> textures) =>
		{
			var items2 = m_Items.Where(w => IsOtherItem(w.iId))
				.OrderBy(w => w.iId).ToArray();
			for (int i = 0; i < items2.Length; ++i)
			{
				var row = i / m_ItemColNum;
				var col = i % m_ItemColNum;

				var obj = Instantiate(Resources.Load("UI/Prefabs/UI_OtherItemListItem")) as GameObject;
				obj.transform.parent = m_PanelItemList.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = m_ItemPosOffset + m_ItemPosMarginX * col + m_ItemPosMarginY * row;

				var item = obj.GetComponent<UI_OtherItemListItem>();
				item.SetItem(items2[i], textures);
				item.OnPushItem = (ItemModel.Param _item) =>
				{
					if (OnPushItem != null)
					{
						OnPushItem(_item);
					}
				};
				m_ListItems.Add(item);
			}
		});
		// The not-found label is set right away from the filtered items, without waiting for the
		// load.
		m_LabelItemNotFound.gameObject.SetActive(!m_Items.Any(w => IsOtherItem(w.iId)));
	}

	public void RefreshItems(List<BaseParam> items)
	{
		// Only rows whose item id is found in the new list are updated. New ids get no row, and no
		// row is removed until the next Open.
		m_Items = items;
		foreach (var item in m_ListItems)
		{
			var itemData = item.GetItem();
			if (itemData == null) { continue; }

			var item2 = items.Find(o => o.iId == itemData.iId);
			if (item2 == null) { continue; }
			item.RefreshItem(item2);
		}
	}

    public void Close()
    {
    }

	private void LoadResouces(Action<Dictionary<string, Texture2D>> onComplete)
	{
		// Each matching item's image path becomes a dictionary key, so two items sharing one path
		// would make Add throw.
		var paths = m_Items.Where(w => IsOtherItem(w.iId))
			.Select(w => w.GetImagePath()).ToList();

		ResourceManager.I.LoadAsyncRequest(paths, this, (AssetsModel assets) =>
		{
			if (assets.Error != Error.None)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						// A retry reloads the same items and keeps the original completion
						// callback.
						LoadResouces(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);   // シーン移動
					}
				});
				return;
			}

			var dics = new Dictionary<string, Texture2D>();
			foreach (var path in paths)
			{
				dics.Add(path, assets.results[path].asset as Texture2D);
			}
			onComplete(dics);
		});
	}

    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
			case "Button Items":
				var obj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
				obj.transform.parent = UIManager.I.SystemGUICamera.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;

				var item = obj.GetComponent<UI_ItemShop>();
				// When the shop reports a purchase, its result list refreshes the existing rows
				// here.
				item.m_OnRequestBuyComplete = (List<ItemModel.Param> resultItems) =>
				{
					RefreshItems(resultItems);
				};
				break;

			case "Terms1":
				NotificationManager.I.Open(GlobalDataManager.NotificationUrl_Agreement_Crystal, null);
				break;
			case "Terms2":
				NotificationManager.I.Open(GlobalDataManager.NotificationUrl_Agreement_Syotori, null);
				break;
			case "Terms3":
				NotificationManager.I.Open(GlobalDataManager.NotificationUrl_Agreement_Kessai, null);
				break;
		}
    }
}
