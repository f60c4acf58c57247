/*
 * Fetches the crystal shop's list on Start, builds one row per entry, and buys one unit of a row
 * after the player confirms. Start calls RequestShopItemList, whose success callback stacks
 * UI_ItemShopListItem rows 130 units apart and shows the not-found label only when the list is
 * empty. A row click goes through OnSelectItem to RequestItemBuy, which covers input with the
 * front collider until the reply arrives, stores the new stock and crystals, and closes after the
 * result dialog. Close passes the purchased flag to m_OnClose once, or destroys the object itself
 * when no handler is set.
 */
using App;
using App.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_ItemShop : MonoBehaviour
{
	[SerializeField] private UIPanel m_PanelItemList;
	[SerializeField] private UILabel m_LabelNotFound;

	public System.Action<bool> m_OnClose;
	public System.Action<List<ItemModel.Param>> m_OnRequestBuyComplete;

	/// <summary>
	/// Becomes true only when the success dialog is dismissed, and is passed to m_OnClose.
	/// </summary>
	private bool m_Purchased;
	
	private List<ItemShopListModel.Param> m_ShopItemList = new List<ItemShopListModel.Param>();
	private List<UI_ItemShopListItem> m_ShopListItems = new List<UI_ItemShopListItem>();

	/// <summary>
	/// アイテムショップ情報取得要求
	/// </summary>
	private void RequestShopItemList(System.Action onComplete)
	{
		NetworkManager.I.Request<ItemShopListModel>(ItemShopListModel.URL,
			(ret) =>
			{
				// Only Error.None stores the list and runs onComplete; every other code reaches
				// the retry dialog below.
				switch (ret.Error)
				{
					case Error.None:
						{
							this.m_ShopItemList = ret.result;
							onComplete();
							return;
						}
				}
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
					(sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							// Retries with the same onComplete, so rows are built only once a
							// request succeeds.
							this.RequestShopItemList(onComplete);
						}
						else
						{
							// メニューへ.
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
			},
			""
		);
	}

	/// <summary>
	/// アイテム購入要求
	/// </summary>
	/// <param name="info"></param>
	private void RequestItemBuy(ItemShopListModel.Param info)
	{
		// Covers the screen until the reply arrives; the callback clears it first so the dialogs
		// that follow can be used.
		UIManager.I.CommonUI.FrontalCollider = true;

		ItemShopBuyModel.RequestItemBuy param = new ItemShopBuyModel.RequestItemBuy();
		param.sId = info.sId;
		// Each request buys exactly one unit and sends the player's current crystal count.
		param.num = 1;
		param.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;

		NetworkManager.I.Request<ItemShopBuyModel.RequestItemBuy, ItemShopBuyModel>(ItemShopBuyModel.RequestItemBuy.URL, param,
			(ret) =>
			{
				UIManager.I.CommonUI.FrontalCollider = false;

				switch (ret.Error)
				{
					case Error.None:
						{
							GlobalDataManager.I.m_Player.stockItems = ret.result.items;
							GlobalDataManager.I.m_Player.status.crystal = ret.result.crystal;
							if (OutGameManager.IsValid())
							{
								OutGameManager.I.Menu.RefreshTopMenu();
							}

							// コールバック.
							if (this.m_OnRequestBuyComplete != null)
							{
								// Runs before the success dialog opens, with the stock list from
								// the reply.
								this.m_OnRequestBuyComplete(ret.result.items);
							}

							SoundManager.I.Play(SoundManager.JINGLE.Challenge, false);
							UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.ITEM_BUY),
								s =>
								{
									this.m_Purchased = true;
									this.Close();
								});
							break;
						}
					// On a crystal shortage the player may open the purchase screen, loaded from
					// Resources under the system GUI camera and destroyed when it closes; the shop
					// itself stays open.
					case Error.ERR_CRYSTAL_NOT_ENOUGH:
					case Error.ERR_USER_CRYSTAL_EMPTY:
						{
							UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, MessageManager.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
								(result) =>
								{
									if (result == Dialog.Result.Yes)
									{
										var go = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
										go.transform.parent = UIManager.I.SystemGUICamera.transform;
										go.transform.localScale = Vector3.one;
										go.transform.localPosition = Vector3.zero;
										var purchase = go.GetComponent<UI_Purchase>();
										purchase.m_OnClose = (bool bPurchased) =>
										{
											GameObject.Destroy(purchase.gameObject);
										};
									}
								});
							break;
						}
					default:
						{
							UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
								(s) =>
								{
									if (s == Dialog.Result.Yes)
									{
										this.RequestItemBuy(info);
									}
									else
									{
										// メニューへ.
										SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
										// Declining also destroys this shop after the scene change
										// is requested.
										GameObject.Destroy(this.gameObject);
									}
								});
							break;
						}
				}
			}
			, ""
		);
	}



	/// <summary>
	/// アイテムがクリックされた時に呼ばれます
	/// </summary>
	/// <param name="item"></param>
	private void OnSelectItem(UI_ItemShopListItem item)
	{
		// 確認ダイアログ表示.
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, string.Format(MessageManager.I.GetMessage(Message.Common_msg.ITEM_BUY_CONFIRM), item.m_Info.iName, item.m_Info.crystal),
			(sel) =>
			{
				if(sel == Dialog.Result.Yes)
				{
					this.RequestItemBuy(item.m_Info);
				}
			});
	}

	/// <summary>
	/// 開始時: アイテムショップ情報を取得して商品を並べる.
	/// </summary>
	private void Start()
	{
		this.RequestShopItemList(() =>
		{
			foreach (ItemShopListModel.Param info in this.m_ShopItemList)
			{
				GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ItemShopListItem")) as GameObject;
				obj.transform.parent = this.m_PanelItemList.transform;
				// Rows are placed by the count of rows already added: the first at y 100, the
				// second at -30, the third at -160.
				obj.transform.localPosition = new Vector3(0, 100 - 130 * this.m_ShopListItems.Count, 0);
				obj.transform.localScale = Vector3.one;
				UI_ItemShopListItem item = obj.GetComponent<UI_ItemShopListItem>();
				item.Open(info);
				item.m_OnButton = this.OnSelectItem;
				this.m_ShopListItems.Add(item);
			}
			this.m_LabelNotFound.gameObject.SetActive(this.m_ShopItemList.Count == 0);
		});
	}

	/// <summary>
	/// オープン
	/// </summary>
	public void Open()
	{
	}

	/// <summary>
	/// クローズ
	/// </summary>
	public void Close()
	{
		if (this.m_OnClose != null)
		{
			this.m_OnClose(this.m_Purchased);
			// The handler is cleared after one call; with it set, this object is not destroyed
			// here, and a second Close takes the destroy branch.
			this.m_OnClose = null;
		}
		else
		{
			GameObject.Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// ボタン.
	/// </summary>
	/// <param name="buttonObj"></param>
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Close":
				this.Close();
				break;
		}
	}
}
