/*
 * Builds and animates the scrollable list of shop entries for one category. CreateShopBuildingList
 * first destroys any earlier entries. It then instantiates one list item prefab per matching
 * record, puts it under the grid and lets the item set itself up: player buildings whose status is
 * Built for Storage and Decoration, shop-listed master buildings for every other category. Open
 * collapses the frame, scales it open and slides the entries in from the right one after another.
 * SetTutorial passes its flag down to every current entry. The close button reports back by
 * message to the object given at creation.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 建物リストクラス
/// </summary>
public class ShopBuildingList : MonoBehaviour
{
	/// <summary>
	/// 設置フレーム
	/// </summary>
	[SerializeField] protected GameObject frameObject;


	/// <summary>
	/// リストアイテムプレハブ
	/// </summary>
	[SerializeField] protected GameObject listItemPrefab;


	/// <summary>
	/// リストアイテム幅
	/// </summary>
	[SerializeField] protected int listItemWidth;


	/// <summary>
	/// リストアイテムの高さ
	/// </summary>
	[SerializeField] protected int listItemHeight;


	/// <summary>
	/// 情報表示ラベル
	/// </summary>
	[SerializeField] protected UILabel labelInfo;


	/// <summary>
	/// UIのGrid
	/// </summary>
	[SerializeField] protected UIGrid grid;


	/// <summary>
	/// カテゴリーラベル
	/// </summary>
	[SerializeField] protected UILabel titleLabel;

	/// <summary>
	/// 呼び出し元オブジェクト
	/// </summary>
	protected GameObject callbackObject = null;


	/// <summary>
	/// アイテムリスト
	/// </summary>
	protected List<ShopBuildingListItem> itemList = new List<ShopBuildingListItem>();

	/// <summary>
	/// 建物件数格納リスト
	/// </summary>
	private List<ShopBuildingListItem> buildingItems = new List<ShopBuildingListItem>();

	/// <summary>
	/// リストアイテムを返す
	/// </summary>
	public List<ShopBuildingListItem> ItemList
	{
		get { return this.itemList; }
	}//ItemList

	/// <summary>
	/// 建物リスト作成
	/// </summary>
	/// <param name="obj">呼び出し元オブジェクト</param>
	/// <param name="category">リスト種別</param>
	/// <param name="onNotify">建物選択時のコールバック</param>
	public void CreateShopBuildingList(GameObject obj, ShopMenu.Category category, Action<GameObject> onNotify)
	{
		// The cell size comes from inspector values so each cell fits the prefab, and it must be
		// set before the Reposition call at the end lays the entries out.
		this.grid.cellWidth = this.listItemWidth;
		this.grid.cellHeight = this.listItemHeight;
		// 作成済みの中から生成する
		this.DestroyShopBuildingList();	// 消去する
		// Storage and Decoration read the player's own buildings and split them on the master
		// category, so a Deco building appears in Decoration and never in Storage. Every other
		// category reads the master list instead.
		if (ShopMenu.Category.Storage == category)
		{
			// 作成されている中から生成する
			this.titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_STORAGE);
			// The master entry is looked up by bId for each player building, and the entry is
			// named by that building's ubId rather than by bId.
			foreach (var building in Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr)
			{
				// 建設済みで無い場合は除外
				if (BuildingModel.InformationType.Built != building.status) { continue; };
				// カテゴリーにあった建物か判別
				var param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find((o) => {
					return o.bId == building.bId;
				});
				if (TownMasterModel.Category.Deco == param.category) { continue; };

				// 建物のプレファブを生成
				GameObject newObj = (GameObject)Instantiate(this.listItemPrefab, this.transform.position, this.transform.rotation);

				// 作成したオブジェクトにItemを格納
				ShopBuildingListItem newitem = newObj.GetComponent<ShopBuildingListItem>();

				// グリッド配下に入れる
				newitem.transform.localPosition = Vector3.zero;
				// The entry is parented first and then given unit scale and a zero local position,
				// so every entry starts at the grid origin before Reposition spreads them.
				newitem.transform.parent = this.grid.transform;
				newitem.transform.localScale = Vector3.one;
				//縦方向は中央寄せ
				newitem.transform.localPosition = Vector2.zero;
				// 建物IDを名前に設定しておく(名前でライト外から判別するため)
				newitem.name = building.ubId.ToString();

				// 建物アイテムセットアップ
				newitem.Setup(building, category, onNotify);

				// 保持の都合上，管理リストへ格納
				this.itemList.Add(newitem);
				// itemList drives destruction and the tutorial flag, while buildingItems drives
				// the slide-in animation in OpenImp.
				this.buildingItems.Add(newitem);
			}
			// When no building matched, the info label replaces the list with the empty-storage
			// message; otherwise the label is hidden.
			if (buildingItems.Count <= 0)
			{
				this.labelInfo.gameObject.SetActive(true);
				this.labelInfo.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_STORAGE_EMPTY);
			}
			else
			{
				this.labelInfo.gameObject.SetActive(false);
			}
		}
		else if (ShopMenu.Category.Decoration == category)
		{
			// 作成されている中から生成する
			this.titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_DECO);
			foreach (var building in Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr)
			{
				// 建設済みで無い場合は除外
				if (BuildingModel.InformationType.Built != building.status) { continue; };
				var masterParam = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find((o) => { return o.bId == building.bId; });
				// カテゴリーにあった建物か判別
				if (TownMasterModel.Category.Deco != masterParam.category) { continue; };

				// 建物のプレファブを生成
				GameObject newObj = (GameObject)Instantiate(this.listItemPrefab, this.transform.position, this.transform.rotation);

				// 作成したオブジェクトにItemを格納
				ShopBuildingListItem newitem = newObj.GetComponent<ShopBuildingListItem>();

				// グリッド配下に入れる
				newitem.transform.localPosition = Vector3.zero;
				newitem.transform.parent = this.grid.transform;
				newitem.transform.localScale = Vector3.one;
				// 縦方向は中央寄せ
				newitem.transform.localPosition = Vector2.zero;
				// 建物IDを名前に設定しておく(名前でライト外から判別するため)
				newitem.name = building.ubId.ToString();

				// 建物アイテムセットアップ
				newitem.Setup(building, category, onNotify);

				// 保持の都合上，管理リストへ格納
				this.itemList.Add(newitem);
				this.buildingItems.Add(newitem);
			}
			if (buildingItems.Count <= 0)
			{
				this.labelInfo.gameObject.SetActive(true);
				this.labelInfo.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_DECO_EMPTY);
			}
			else
			{
				this.labelInfo.gameObject.SetActive(false);
			}
		}
		else
		{
			// For master categories the info label is always hidden. The title is set only for
			// House and Training; any other category keeps the label's current text.
			this.labelInfo.gameObject.SetActive(false);
			switch (category)
			{
				case ShopMenu.Category.House:
					this.titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_FACILITY);
					break;
				case ShopMenu.Category.Training:
					this.titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_TRAINING);
					break;
			}
			// A master building is listed only when it is sold in the shop, its category matches
			// the mapped building category, and its bId appears in the buildable master list
			// (FindIndex returns -1 when it is absent).
			foreach (var param in Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr)
			{
				// ショップ設置物で無い場合は除外
				if (param.shop == TownMasterModel.Shop.No) { continue; };
				// カテゴリーにあった建物か判別
				if (param.category != (int)this.GetBuildingCategory(category)) { continue; };
				// 設置可能建物に含まれなければ表示しない
				if (-1 == Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindIndex(o => { return o.bId == param.bId; })) { continue; }

				// 建物のプレファブを生成
				GameObject newObj = (GameObject)Instantiate(this.listItemPrefab, this.transform.position, this.transform.rotation);

				// 作成したオブジェクトにItemを格納
				ShopBuildingListItem newitem = newObj.GetComponent<ShopBuildingListItem>();

				// グリッド配下に入れる
				newitem.transform.localPosition = Vector3.zero;
				newitem.transform.parent = this.grid.transform;
				newitem.transform.localScale = Vector3.one;
				// 縦方向は中央寄せ
				newitem.transform.localPosition = Vector2.zero;
				// 建物IDを名前に設定しておく(名前でライト外から判別するため)
				newitem.name = param.bId.ToString();

				// 建物アイテムセットアップ
				newitem.Setup(param.bId, category, onNotify);

				// 保持の都合上，管理リストへ格納
				this.itemList.Add(newitem);
				this.buildingItems.Add(newitem);
			}
		}

		// グリッドをリポジション
		this.grid.Reposition();
		// The caller is stored last, and OnClickClose messages it only when it is non-null.
		this.callbackObject = obj;
	}//CreateShopBuildingList

	/// <summary>
	/// 建物リスト消去
	/// </summary>
	public void DestroyShopBuildingList()
	{
		// Unity's Destroy takes effect at the end of the frame. The list is cleared at once so
		// later calls never touch the destroyed entries.
		foreach (var item in this.itemList)
		{
			Destroy(item.gameObject);
		}

		this.itemList.Clear();
		this.buildingItems.Clear();
	}//DestroyShopBuildingList

	/// <summary>
	/// リスト開く
	/// </summary>
	public void Open()
	{
		// The frame is collapsed to zero height before it is activated, so it does not show fully
		// open for a frame before the animation starts.
		this.frameObject.transform.localScale = new Vector3(1f, 0f);
		this.gameObject.SetActive(true);
		this.StartCoroutine(this.OpenImp());
	}//Open

	/// <summary>
	/// Waits for the end of the frame so NGUI has drawn and updated its bounds, then scales the
	/// frame's y from 0 to 1 over 0.2 s and starts each entry's slide.
	/// </summary>
	private IEnumerator OpenImp()
	{
		// 描画およびBoundの更新を待つ
		yield return new WaitForEndOfFrame();

		// フレームを開く
		iTween.StopByName(this.frameObject, "open");
		// Any running "open" tween is stopped and the frame collapsed again, so calling Open
		// during the animation restarts it from the closed state.
		this.frameObject.transform.localScale = new Vector3(1f, 0f);

		// スクロールビュー内の表示物を右にずらしておく
		for (int i = 0; i < this.buildingItems.Count; i++)
		{
			iTween.StopByName(this.buildingItems[i].gameObject, "open");

			// Each entry is pushed 960 units to the right; MoveToInItem later tweens its local x
			// to 0.
			this.buildingItems[i].transform.localPosition += (Vector3.right * 960f);
		}

		// 開く
		iTween.ScaleTo(this.frameObject, iTween.Hash("name", "open", "y", 1f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete",
			(Action)(() => {
				// パネル枠下げ完了時
				var panels = this.frameObject.GetComponentsInChildren<UIPanel>();
				foreach (var panel in panels)
				{
					// The panels are refreshed once the frame reaches full height, so their
					// clipping matches the new size.
					panel.Refresh();
				}
			})
		));

		// スクロールビュー内の表示をスライドイン
		for (int i = 0; i < this.buildingItems.Count; i++)
		{
			this.MoveToInItem(this.buildingItems[i].gameObject, i);
		}
	}//OpenImp

	/// <summary>
	/// スクロールビュー内移動
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="i"></param>
	private void MoveToInItem(GameObject obj, int i)
	{
		// The delay is 0.2 + 0.1·i, so the first entry starts when the frame finishes opening and
		// the entry at i = 3 starts at 0.5 s. Each slide lasts 0.2 s, so the entries arrive one
		// after another.
		iTween.MoveTo(obj, iTween.Hash("name", "open", "x", 0f, "islocal", true, "time", 0.2f, "delay", 0.2f + (0.1f * i), "easetype", iTween.EaseType.linear, "oncomplete",
					(Action)(() => {
						// 建物単体のparentとなっていたpanel枠下げ完了時
						var panels = obj.gameObject.GetComponentsInChildren<UIPanel>();
						foreach (var panel in panels)
						{
							panel.Refresh();
						}
					})
			));
	}//MoveToInItem


	/// <summary>
    /// リスト閉じる
    /// </summary>
    public void Close()
    {
        // Close only deactivates the list. The entries stay alive, so the caller can still read
        // the chosen entry and reopen the list later.
        this.gameObject.SetActive(false);
    }

	/// <summary>
	/// カテゴリにあった建物カテゴリを返す
	/// </summary>
	/// <param name="category"></param>
	/// <returns></returns>
	private Refer.BuildingCategory GetBuildingCategory(ShopMenu.Category category)
	{
		// Decoration is the default. Storage has no case and so also maps to Decoration, although
		// CreateShopBuildingList never calls this for Storage or Decoration.
		var target = Refer.BuildingCategory.Decoration;

		switch (category)
		{
			case ShopMenu.Category.Decoration:
				target = Refer.BuildingCategory.Decoration;
				break;
			case ShopMenu.Category.House:
				target = Refer.BuildingCategory.House;
				break;
			case ShopMenu.Category.Laboratory:
				target = Refer.BuildingCategory.Laboratory;
				break;
			case ShopMenu.Category.Resource:
				target = Refer.BuildingCategory.Resource;
				break;
			case ShopMenu.Category.Training:
				target = Refer.BuildingCategory.TrainingField;
				break;
		}

		return target;
	}

	//----------

	/// <summary>
	/// チュートリアルが有効かどうかを示します。
	/// </summary>
	private bool IsTutorialEnable { get; set; }

	/// <summary>
	/// チュートリアルの有効/無効を設定します。
	/// </summary>
	/// <param name="isTutorialEnable"></param>
	public void SetTutorial( bool isTutorialEnable ) {
		// Only entries that exist now receive the flag, so it must be called after
		// CreateShopBuildingList, which is the order ShopMenu uses.
		this.IsTutorialEnable = isTutorialEnable;

		foreach( var item in this.itemList ) {
			item.SetTutorialEnable( this.IsTutorialEnable );
		}
	}

    // ----------------------------------------------------

	/// <summary>
	/// リストを閉じる：ボタンアクション
	/// </summary>
	/// <param name="button">アクションのトリガーとなったボタン</param>
	private void OnClickClose(GameObject button) {
		// 送り先に通知
        if ((null != this.callbackObject))
		{
			// Delivered by name through SendMessage; ShopMenu receives it in OnShopListClose.
			this.callbackObject.SendMessage("OnShopListClose");
		}
	}
}
