/*
 * Runs the paid crystal shop. UI_Purchase's Start coroutine fades in, asks for a birthday when
 * none is registered, fetches the user's purchase list and builds one UI_PurchaseListItem row per
 * entry. Picking a row goes through parental-password entry when one is set, then a server check
 * that the purchase is allowed, then a native purchase call. The result comes back through
 * ShopReceiver's m_OnBuyItem event to OnBuyItem, which credits crystals and closes. Close either
 * reports m_Purchased to m_OnClose or destroys the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App;
using System;
using Network = App.Network;

/// <summary>
/// UI 課金ショップ購入アイテム.
/// </summary>
public class UI_PurchaseListItem : MonoBehaviour
{
	/// <summary>
	/// アイテム名のラベル.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelName = null;

	/// <summary>
	/// ボタンの価格のラベル.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelPrice = null;

	/// <summary>
	/// アイテム画像のテクスチャ.
	/// </summary>
	[SerializeField]
	private UITexture m_TextureImage = null;

	/// <summary>
	/// ボタンを押した時のコールバック.
	/// </summary>
	public Action<UI_PurchaseListItem> m_OnButton = null;

	/// <summary>
	/// アイテムの情報.
	/// </summary>
	public UserPurchaseItemListModel.Param.Info m_Info = null;

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="info">アイテムの情報.</param>
	public void Open(UserPurchaseItemListModel.Param.Info info)
	{
		this.m_Info = info;
		
		// アイテム名を設定.
		this.m_LabelName.text = info.name;
	
		// 価格を設定.
		this.m_LabelPrice.text = String.Format("¥{0}", info.priceIncludeTax);
		
		// Clears any earlier image so the row shows no texture until the async load completes; the
		// callback's null check covers a row destroyed before the asset arrives.
		this.m_TextureImage.mainTexture = null;
		
		// 画像テクスチャの読み込み.
		Singleton<ResourceManager>.I.LoadAsyncRequest(info.iconImg, this, (asset) =>
		{
			if(this.m_TextureImage != null)
			{
				this.m_TextureImage.mainTexture = asset.asset as Texture2D;
			}
		}, true, false);
	}

	/// <summary>
	/// The pressed object is ignored, so any button on the row forwards to m_OnButton, which
	/// UI_Purchase sets to OnSelectItem.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		if(this.m_OnButton != null)
		{
			this.m_OnButton(this);
		}
	}
}


public class UI_Purchase : MonoBehaviour
{
	/// <summary>
	/// 現在のアプリのパス.
	/// </summary>
	public const string currentUrl = "jp.brarovik.wcat/purchase";

	/// <summary>
	/// 購入リストのアイテム情報リスト.
	/// </summary>
	private List<UI_PurchaseListItem> m_PurchaseListItems = new List<UI_PurchaseListItem>();

	/// <summary>
	/// 購入リストのアイテム配置パネル.
	/// </summary>
	[SerializeField]
	private UIPanel m_PanelItemList = null;

	/// <summary>
	/// 見つからない状態のラベル.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelNotFound = null;

	/// <summary>
	/// ユーザの購入アイテムリスト.
	/// </summary>
	private UserPurchaseItemListModel.Param m_UserPurchaseItemList = null;

	/// <summary>
	/// 終了時のコールバック.
	/// </summary>
	public Action<bool> m_OnClose = null;

	/// <summary>
	/// 購入しているか.
	/// </summary>
	private bool m_Purchased = false;

	/// <summary>
	/// 起動時の処理.
	/// </summary>
	private void Awake()
	{
		// Subscribing here and unsubscribing in OnDestroy keeps the singleton ShopReceiver from
		// calling OnBuyItem on a destroyed screen.
		Singleton<ShopReceiver>.I.m_OnBuyItem += this.OnBuyItem;
	}

	/// <summary>
	/// 破棄時の処理.
	/// </summary>
	private void OnDestroy()
	{
		Singleton<ShopReceiver>.I.m_OnBuyItem -= this.OnBuyItem;
	}

	/// <summary>
	/// 開始時の処理.
	/// </summary>
	private IEnumerator Start()
	{
		// フェードイン開始.
		Singleton<TransitionManager>.I.FadeIn(0f, TransitionManager.DefaultTime);

		yield return new WaitForEndOfFrame();

		// 誕生日が未登録なら入力画面を開く.
		if(!UI_InputBirthday.hasUserRegisterBirthDay())
		{
			// Holds the rest of Start until the birthday dialog closes, whether or not a date was
			// entered.
			yield return StartCoroutine(this.CheckBirthdayCoroutine());
		}

		// The request is callback-based, so this flag lets the coroutine wait on it. On error the
		// callback does not run until a retry succeeds, so Start stays in the loop unless the game
		// leaves for the fatal scene.
		bool isRequesting = true;
		this.RequestUserPurchaseItemList(() =>
		{
			isRequesting = false;
		});
		while(isRequesting)
		{
			yield return null;
		}
		
		// An empty list stops here, and no rows are built.
		if(this.m_UserPurchaseItemList.shopList.Count == 0)
		{
			yield break;
		}
		
		foreach(var entry in this.m_UserPurchaseItemList.shopList.Select((v, i) => new { v, i }))
		{
			GameObject prefab = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_PurchaseListItem")) as GameObject;
			prefab.transform.parent = this.m_PanelItemList.transform;
			// Rows are stacked 85 units apart going down from y=100: index 0 at 100, index 1 at
			// 15, index 2 at -70.
			prefab.transform.localPosition = new Vector3(0, 100 - 85 * entry.i, 0);
			prefab.transform.localScale = Vector3.one;
			UI_PurchaseListItem listItem = prefab.GetComponent<UI_PurchaseListItem>();
			listItem.Open(entry.v);
			listItem.m_OnButton = this.OnSelectItem;
			this.m_PurchaseListItems.Add(listItem);
		}
		
		this.m_PanelItemList.enabled = true;
	}

	/// <summary>
	/// ユーザの購入商品リストをリクエスト.
	/// </summary>
	/// <param name="onComplete">Callback of on complete.</param>
	private void RequestUserPurchaseItemList(Action onComplete)
	{
		// A Yes on the error dialog retries with the same onComplete, so the caller's callback
		// runs once, after the first successful response; any other answer goes to the fatal
		// scene.
		Singleton<NetworkManager>.I.Request<UserPurchaseItemListModel>(UserPurchaseItemListModel.URL, (ret) =>
        {
            if (ret.Error != Network.Error.None)
            {
                // エラー表示.
                Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.YesNo,
                    ret.Error,
                    (sel) =>
                    {
                        switch (sel)
                        {
                            case Dialog.Result.Yes:
                                this.RequestUserPurchaseItemList(onComplete);
                                break;

                            default:
                                // アプリ落とす.
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                break;
                        }
                    });
                return;
            }
	
			this.m_UserPurchaseItemList = ret.result;
			onComplete();
        });
	}

	/// <summary>
	/// アイテムを選択時の処理.
	/// </summary>
	/// <param name="item">アイテム情報.</param>
	private void OnSelectItem(UI_PurchaseListItem item)
	{
		Action act = () =>
		{
			UserCanPurchaseSendParam sendParam = new UserCanPurchaseSendParam();
			sendParam.productId = item.m_Info.productId;
			
			// A false result closes the screen, with m_Purchased left as it was.
			this.ValidateRequestPurchase(sendParam, (bool bEnable) =>
			{
				if(bEnable)
				{
					// 購入購入確認処理に移行.
					this.RequestPurchase(item.m_Info);

				}
				else
				{
					this.Close ();
				}
			});
		};
		act ();
	}
	/// <summary>
	/// 契約時のバリデート処理.
	/// </summary>
	/// <param name="sendParam">パラメータ.</param>
	/// <param name="onComplete">バリデート後の処理.</param>
	private void ValidateRequestPurchase(UserCanPurchaseSendParam sendParam, Action<bool> onComplete)
	{
		// The only step here is the password check, which then goes on to the server request.
		this.ValidateRequestPurchase_InputParentalPassword(sendParam, onComplete);
	}

	/// <summary>
	/// 契約時のバリデート処理 - 保護者パスワードの入力.
	/// </summary>
	/// <param name="sendParam">パラメータ.</param>
	/// <param name="onComplete">バリデート後の処理.</param>
	private void ValidateRequestPurchase_InputParentalPassword(UserCanPurchaseSendParam sendParam, Action<bool> onComplete)
	{
		// 保護者パスワードが登録されているか.
		if(Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet)
		{
			// 保護者認証.
			GameObject modalWindow = Instantiate( Resources.Load ("UI/Prefabs/UI_ParentalLock") ) as GameObject;
			// The lock dialog is placed on index 5 of the common UI layers, then reset to unit
			// scale and zero position.
			modalWindow.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[5].transform;
			modalWindow.transform.localScale = Vector3.one;
			modalWindow.transform.localPosition = Vector3.zero;
			
			UI_ParentalLock parentLock = modalWindow.GetComponent<UI_ParentalLock>();
			parentLock.Open(UI_ParentalLock.Type.Auth);
			// On success the entered password goes into sendParam.safetyLockPassword for the
			// server to check. On failure or cancel, false is reported and no request is sent.
			parentLock.m_OnClose = (bool success, string password) =>
			{
				if (success)
				{
					sendParam.safetyLockPassword = password;
					// 購入可能かのリクエスト.
					this.ValidateRequestPurchase_Request(sendParam, onComplete);
				}
				else
				{
					onComplete(false);
				}
			};
		}
		else
		{
			// 購入可能かのリクエスト.
			this.ValidateRequestPurchase_Request(sendParam, onComplete);
		}
	}

	/// <summary>
	/// 契約時のバリデート処理 - リクエストの送信.
	/// </summary>
	/// <param name="sendParam">パラメータ.</param>
	/// <param name="onComplete">バリデート後の処理.</param>
	private void ValidateRequestPurchase_Request(UserCanPurchaseSendParam sendParam, Action<bool> onComplete)
	{
		// FrontalCollider is set while the request is in flight and cleared first thing in the
		// callback, before any dialog opens.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		// 購入可能か答えを含んだ商品購入リクエスト.
		Singleton<NetworkManager>.I.Request<UserCanPurchaseSendParam, UserCanPurchaseModel>(UserCanPurchaseModel.URL, sendParam, (answer) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			
			switch(answer.Error)
			{
			case Network.Error.None:
			{
				onComplete(true);
				break;
			}
			// These three errors end the attempt: after the OK dialog, onComplete(false) closes
			// the screen.
			case Network.Error.ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID:
			case Network.Error.ERR_GOLD_CHARGE_IS_NOT_ENABLED:
			case Network.Error.ERR_GOLD_OVER_LIMIT_OF_CHARGE:
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, answer.Error, (Dialog.Result s) =>
				{
					onComplete(false);
				});
				break;
			}
			case Network.Error.ERR_GOLD_OVER_LIMITTER_OVERUSE:
			{
				// The overuse-limiter warning lets the user continue: Yes gives true and moves on
				// to RequestPurchase, and any other answer gives false.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "使いすぎストッパーが動作しました。\n購入を続けますか？", (Dialog.Result s) =>
				{
					onComplete(s == Dialog.Result.Yes);
				});
				break;
			}
			default:
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					answer.Error,
					(s) =>
					{
						switch (s)
						{
						case Dialog.Result.Yes:
							// Other errors offer a retry with the same sendParam, so a password
							// entered earlier is sent again without asking; refusing leads to the
							// fatal scene.
							this.ValidateRequestPurchase_Request(sendParam, onComplete);
							break;
						
						default:
							// アプリ落とす.
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							break;
						}
					});
				break;
			}
			}
		});
		
	}

	/// <summary>
	/// 購入処理をリクエスト.
	/// </summary>
	/// <param name="info">アイテム情報.</param>
	private void RequestPurchase(UserPurchaseItemListModel.Param.Info info)
	{
		// FrontalCollider stays set here and is cleared only in OnBuyItem, so the screen takes no
		// input until the native side reports back.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		string token = Singleton<NetworkManager>.I.m_Token;
		// Keeps only the text after the first '=' in the token, so "a=b" becomes "b"; a token with
		// no '=' is passed whole.
		int idx = token.IndexOf('=');
		if(idx >= 0) {
			token = token.Substring(idx + 1);
		}
		
		NetworkNative.setSidToken(token);

		string host = NetworkManager.APP_HOST;
		// A single trailing '/' is removed from the host before it is handed to native code.
		if(host.EndsWith("/")) {
			host = host.Substring(0, host.Length - 1);
		}
		NetworkNative.setHost(host);

		// The outcome of this native call arrives later through ShopReceiver's event in OnBuyItem.
		Native.RequestPurchase(info.name, info.productId, currentUrl);
	}

	/// <summary>
	/// 購入完了時のコールバック.
	/// </summary>
	public void OnBuyItem(string productId)
	{
		// A null or empty productId means no purchase, and m_Purchased is set to false. Otherwise
		// the matching list entry's crystalNum is added to the player locally; an id missing from
		// the list still counts as purchased but adds nothing.
		if(!string.IsNullOrEmpty(productId))
		{
			UserPurchaseItemListModel.Param.Info info = this.m_UserPurchaseItemList.shopList.Find((i) => i.productId == productId);
			if(info != null)
			{
				Singleton<GlobalDataManager>.I.m_Player.status.crystal += info.crystalNum;
				// The top menu is refreshed only when an OutGameManager exists.
				if(Singleton<OutGameManager>.IsValid())
				{
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				}
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			this.m_Purchased = true;
			
			this.Close();
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			this.m_Purchased = false;
			
			this.Close();
		}
	}

	/// <summary>
	/// 開く.
	/// </summary>
	public void Open()
	{
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close()
	{
		// When a close callback is set, it is called once with the purchase flag and then cleared,
		// and this method does not destroy the object. Without a callback, the screen destroys
		// itself.
		if(this.m_OnClose != null)
		{
			this.m_OnClose(this.m_Purchased);
			this.m_OnClose = null;
		}
		else
		{
			GameObject.Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// ボタンを押した時の処理.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// The three terms buttons each open a different agreement page through
		// NotificationManager.
		switch(buttonObj.name)
		{
		case "Button Close":
		{
			this.Close();
			break;
		}
		case "Terms1":
		{
			Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Crystal);
			break;
		}
		case "Terms2":
		{
			Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Syotori);
			break;
		}
		case "Terms3":
		{
			Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Kessai);
			break;
		}
		}
	}

	/// <summary>
	/// 誕生日をチェックをし、データが無い場合、入力画面を開きます.
	/// </summary>
	/// <returns>The birthday.</returns>
	private IEnumerator CheckBirthdayCoroutine()
	{
		bool isOpening = true;
		
		
		// FrontalCollider is cleared so the birthday dialog can take input.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		
		
		
		GameObject birthDayObj = Instantiate( Resources.Load ("UI/Prefabs/UI_InputBirthday")) as GameObject;
		// The dialog is parented to the system GUI camera, then reset to unit scale and zero
		// position.
		birthDayObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		birthDayObj.transform.localScale = Vector3.one;
		birthDayObj.transform.localPosition = Vector3.zero;
		
		UI_InputBirthday purchase = birthDayObj.GetComponent<UI_InputBirthday>();
		purchase.Setup ();
		// The close callback ignores whether a birthday was registered; it destroys the dialog and
		// ends the loop below, which polls once per frame end.
		purchase.m_OnClose = new Action<bool>( ( register) =>
		                                       {
			GameObject.Destroy(purchase.gameObject);
			isOpening = false;
		}  );
		while(isOpening)
		{
			yield return new WaitForEndOfFrame();
		}
	}
}
