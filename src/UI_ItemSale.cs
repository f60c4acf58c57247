/*
 * Shows one stock item with a spinning 3D model, lets the player pick how many to sell, and sends
 * the sale to the server. Open stores the item, resets the count to zero, loads the model and
 * calls RefreshView, which redraws every label and button state from the count and the item's
 * stock. The count changes only through AddSaleNum, reached by single taps in OnButton or by the
 * hold-to-repeat timers that OnPress and OnRelease arm and Update advances each frame. After a
 * confirmed sale the reply replaces the player's gold and stock, and the dialog callback either
 * closes the view or reloads the item from the new stock before calling OnCompleteSale.
 */
using App;
using App.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// アイテム売却UI
/// </summary>
public class UI_ItemSale : MonoBehaviour
{
    /// <summary>
    /// Labels and buttons are set in the inspector; RefreshView rewrites all six labels and the
    /// enabled state of all three buttons whenever the count or item changes.
    /// </summary>
    [SerializeField] private UILabel m_LabelItemName;
    [SerializeField] private UILabel m_LabelItemDescription;
    [SerializeField] private UILabel m_LabelSaleNum;
    [SerializeField] private UILabel m_LabelSalePrice;
    [SerializeField] private UILabel m_LabelStockNum;
    [SerializeField] private UILabel m_LabelStockGold;
    [SerializeField] private UIButton m_ButtonSaleNumP;
    [SerializeField] private UIButton m_ButtonSaleNumM;
    [SerializeField] private UIButton m_ButtonSaleOK;
    /// <summary>
    /// Parent under which the loaded item model is placed at its local origin.
    /// </summary>
    [SerializeField] private GameObject m_PlaceItemObject;

    // アイテムオブジェクト.
    private GameObject m_ItemObject = null;

    // 最後読み込んだアイテムモデルのパス
    private string m_LastLoadedItemPath = string.Empty;

    // 現在のアイテム情報
    private ItemModel.Param m_CurrentItem = null;

    // 現在の売却数.
    private int m_CurrentItemSaleNum = 0;

    // 売却に成功した際に実行される
    public System.Action<List<ItemModel.Param>> OnCompleteSale;

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        UpdateItemRotation();
        UpdateButtonPressing();
    }

    /// <summary>
    /// オープン
    /// </summary>
    /// <param name="item">アイテム</param>
    public void Open(ItemModel.Param item)
    {
        this.gameObject.SetActive(true);
        this.m_CurrentItem = item;
        // The count restarts at zero on every open, so the minus and OK buttons start disabled.
        this.m_CurrentItemSaleNum = 0;
        // The model is reloaded only when its path differs from the last path loaded.
        this.LoadItemObject();

        this.RefreshView();
    }

    /// <summary>
    /// クローズ
    /// </summary>
    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void RefreshView()
    {
        this.m_LabelItemName.text = this.m_CurrentItem.name;
        this.m_LabelItemDescription.text = this.m_CurrentItem.desc;
        // The format {0:#,0} prints a whole number with group separators, for example 12345 as
        // 12,345 in a culture that groups with commas.
        this.m_LabelSaleNum.text = string.Format("{0:#,0}", this.m_CurrentItemSaleNum);
        this.m_LabelSalePrice.text = string.Format("{0:#,0}", this.GetCurrentSalePrice());
        this.m_LabelStockNum.text = string.Format("{0:#,0}", this.m_CurrentItem.num);
        this.m_LabelStockGold.text = string.Format("{0:#,0}", GlobalDataManager.I.m_Player.status.gold);

        // Plus is usable only while the count is below the stock, so with stock 3 and count 3 it
        // is disabled; the collider is switched together with isEnabled so the button also stops
        // catching input.
        this.m_ButtonSaleNumP.collider.enabled = this.m_ButtonSaleNumP.isEnabled = (this.m_CurrentItemSaleNum < this.m_CurrentItem.num);
        this.m_ButtonSaleNumM.collider.enabled = this.m_ButtonSaleNumM.isEnabled = (this.m_CurrentItemSaleNum > 0);

        // OK stays disabled until at least one unit is chosen, so a sale of zero cannot be
        // confirmed from this view.
        this.m_ButtonSaleOK.collider.enabled = this.m_ButtonSaleOK.isEnabled = (this.m_CurrentItemSaleNum > 0);
    }

    /// <summary>
    /// Adds a step to the count and refreshes the view, but returns with no sound and no change
    /// when the result would leave the range 0 to the stock; for example count 0 with step -1 gives
    /// -1 and is rejected.
    /// </summary>
    private void AddSaleNum(int addNum)
    {
        int newNum = this.m_CurrentItemSaleNum;
        newNum += addNum;

        if (newNum > this.m_CurrentItem.num)
        {
            return;
        }

        if (newNum < 0)
        {
            return;
        }

        // The count sound plays only for an accepted change, so holding a button at its limit
        // stays silent.
        SoundManager.I.Play(SoundManager.SE.count, false, 0.0f);
        this.m_CurrentItemSaleNum = newNum;
        this.RefreshView();
    }

    /// <summary>
    /// 現在の売却数を返す.
    /// </summary>
    /// <returns></returns>
    private int GetCurrentSaleNum()
    {
        return this.m_CurrentItemSaleNum;
    }

    /// <summary>
    /// 現在の売却額を返す.
    /// </summary>
    /// <returns></returns>
    private int GetCurrentSalePrice()
    {
        // Integer price times count, for example price 50 and count 3 gives 150.
        return this.m_CurrentItem.price * this.GetCurrentSaleNum();
    }

    /// <summary>
    /// Sends the item id and the chosen count; the reply is handled by error code, and the other
    /// error branches leave the view open.
    /// </summary>
    private void RequestItemSale(int num)
    {
        ItemSellItemSendParam sendParam = new ItemSellItemSendParam();
        sendParam.iId = this.m_CurrentItem.iId;
        sendParam.sellNum = num;

        NetworkManager.I.Request<ItemSellItemSendParam, ItemSellItemModel>(ItemSellItemModel.URL, sendParam,
            (ret) =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        {
                            // Gold and the whole stock list are taken from the reply instead of
                            // being reduced locally.
                            GlobalDataManager.I.m_Player.status.gold = ret.result.money;
                            GlobalDataManager.I.m_Player.stockItems = ret.result.items;

                            // The top menu is redrawn only when the out-game manager exists.
                            if (OutGameManager.IsValid())
                            {
                                OutGameManager.I.Menu.RefreshTopMenu();
                            }
                            UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, "売却しました。",
                                (s) =>
                                {
                                    // Looks the sold item up again by id in the new stock, since
                                    // m_CurrentItem still holds it as it was before the sale; if
                                    // none is left or its count is zero the view closes, otherwise
                                    // the count restarts at zero.
                                    var newItem = GlobalDataManager.I.m_Player.stockItems.Where(w => w.iId == this.m_CurrentItem.iId).FirstOrDefault();
                                    if (newItem == null || newItem.num <= 0)
                                    {
                                        this.Close();
                                    }
                                    else
                                    {
                                        this.m_CurrentItem = newItem;
                                        this.m_CurrentItemSaleNum = 0;
                                        this.RefreshView();
                                    }

                                    // コールバック.
                                    if (this.OnCompleteSale != null)
                                    {
                                        // Runs after the view has been closed or refreshed, and
                                        // receives the stock list from the reply.
                                        this.OnCompleteSale(GlobalDataManager.I.m_Player.stockItems);
                                    }
                                });
                            // Achievements from the reply are passed on right away, without
                            // waiting for the dialog to be dismissed.
                            NetworkNative.unlockAchievements(ret.result.achievements);
                        }
                        break;
                    // Errors for a missing item id or sell count show a plain OK dialog with no
                    // retry, and the view keeps its count.
                    case Error.ERR_ITEM_EMPTY_ITEM_ID:
                    case Error.ERR_ITEM_EMPTY_SELL_NUM:
                        {
                            UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                        }
                        break;
                    default:
                        {
                            // Any other error offers a retry with the same count; declining moves
                            // to the Fatal out-game scene.
                            UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                                (sel) =>
                                {
                                    if (sel == Dialog.Result.Yes)
                                    {
                                        // リトライ.
                                        this.RequestItemSale(num);
                                    }
                                    else
                                    {
                                        // メニューへ.
                                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                    }
                                });
                        }
                        break;
                }
            },
            ""
        );
    }

    /// <summary>
    /// Loads the model only when the item's model path changed, so reopening with an item that uses
    /// the same model keeps the existing object.
    /// </summary>
    private void LoadItemObject()
    {
        string newPath = this.m_CurrentItem.GetModelPath();
        if (this.m_LastLoadedItemPath != newPath)
        {
            // 最後読み込んだパスが違えば、一回消す
            if (this.m_ItemObject != null)
            {
                GameObject.Destroy(this.m_ItemObject);
                this.m_ItemObject = null;
            }

            // 最後に読み込んだパスを記憶.
            this.m_LastLoadedItemPath = newPath;

            StartCoroutine(ResourceManager.I.LoadAsync(newPath, this, (asset) =>
            {
                var obj = asset.asset;
                // On a null asset m_ItemObject stays null and UpdateItemRotation does nothing.
                if (obj == null)
                {
                    return;
                }

                this.m_ItemObject = GameObject.Instantiate(obj) as GameObject;
                this.m_ItemObject.transform.parent = this.m_PlaceItemObject.transform;
                // Sets the SystemGUI layer on the model and all its children.
                Util.SetLayerInChildren(this.m_ItemObject.transform, "SystemGUI");
                this.m_ItemObject.transform.localPosition = Vector3.zero;
                // Scale 400 and a -90 degree yaw set the starting size and facing;
                // UpdateItemRotation turns it from there each frame.
                this.m_ItemObject.transform.localScale = Vector3.one * 400;
                this.m_ItemObject.transform.localRotation = Quaternion.Euler(0, -90, 0);
            },
            true,
            false
            ));
        }
    }

    /// <summary>
    /// アイテムの回転を更新.
    /// </summary>
    private void UpdateItemRotation()
    {
        if (this.m_CurrentItem == null || this.m_ItemObject == null)
        {
            return;
        }
        // Turns 40 degrees per second of 3D delta time around Y, so one full turn takes 9 seconds.
        this.m_ItemObject.transform.Rotate(0, 40 * TimeManager.I.DeltaTime3D, 0);
    }

    /// <summary>
    /// ボタン.
    /// </summary>
    /// <param name="buttonObj"></param>
    private void OnButton(GameObject buttonObj)
    {
        // Buttons are told apart by GameObject name, so these strings must match the names in the
        // scene.
        switch (buttonObj.name)
        {
            case "Button Back":
                this.Close();
                break;
            case "Button Sell Back":
                this.Close();
                break;

            case "Button Sell OK":
                {
                    // Before the tutorial allows selling, only a locked message is shown and no
                    // request is made.
                    if (GlobalDataManager.I.m_Tutorial.IsEnableSellRune())
                    {
                        // The confirmation shows item name, count and total price from
                        // GetCurrentSalePrice.
                        string message = string.Format("{0} {1}個を\n{2}ゴールドで売却しますか？", this.m_CurrentItem.name, this.m_CurrentItemSaleNum, this.GetCurrentSalePrice());

                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message,
                            (s) =>
                            {
                                if (s == Dialog.Result.No)
                                {
                                    return;
                                }
                                // Uses the count as it is when Yes is chosen.
                                this.RequestItemSale(this.m_CurrentItemSaleNum);
                            });
                    }
                    else
                    {
                        // 解禁前.
                        string message = MessageManager.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED);
                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
                    }
                }
                break;

            case "Button Sell Num +":
                this.AddSaleNum(1);
                break;

            case "Button Sell Num -":
                this.AddSaleNum(-1);
                break;
        }
    }

    /// <summary>
    /// Hold state kept separately for plus and minus: whether the button is held, how long it has
    /// been held, and the hold time of the last repeat step.
    /// </summary>
    private bool m_PressingFlagP = false;
    private bool m_PressingFlagM = false;
    private float m_PressingTimeP = 0;
    private float m_PressingTimeM = 0;
    private float m_LastCountupTimeP = 0;
    private float m_LastCountupTimeM = 0;

    /// <summary>
    /// ボタンプレス.
    /// </summary>
    /// <param name="buttonObj"></param>
    private void OnPress(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Sell Num +":
                {
                    // Each press resets both times, so every hold starts its repeat schedule from
                    // zero.
                    this.m_PressingFlagP = true;
                    this.m_PressingTimeP = 0;
                    this.m_LastCountupTimeP = 0;
                    break;
                }
            case "Button Sell Num -":
                {
                    this.m_PressingFlagM = true;
                    this.m_PressingTimeM = 0;
                    this.m_LastCountupTimeM = 0;
                    break;
                }
        }
    }

    /// <summary>
    /// ボタンリリース.
    /// </summary>
    /// <param name="buttonObj"></param>
    private void OnRelease(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Sell Num +":
                {
                    // Release only clears the flag; the times are reset by the next press.
                    this.m_PressingFlagP = false;
                    break;
                }
            case "Button Sell Num -":
                {
                    this.m_PressingFlagM = false;
                    break;
                }
        }
    }

    /// <summary>
    /// ボタン押下時の時間チェック.
    /// </summary>
    private void UpdateButtonPressing()
    {
        // Nothing repeats in the first 0.5 s of a hold; after that one step is taken when more
        // than 0.2 s passed since the last step, then more than 0.1 s from 1 s on, then more than
        // 0.05 s from 2 s on. For example at 0.55 s, 0.55 minus 0 exceeds 0.2, so one step is
        // taken and the last time becomes 0.55; the next step comes after 0.75 s. The flag is then
        // cleared once the count reaches the stock.
        if (this.m_PressingFlagP)
        {
            this.m_PressingTimeP += TimeManager.I.DeltaTime3D;
            // This return leaves the whole method, so while plus has been held under 0.5 s the
            // minus block below does not run in that frame.
            if (this.m_PressingTimeP < 0.5f) return;

            if (this.m_PressingTimeP < 1.0f)
            {
                if (this.m_PressingTimeP - this.m_LastCountupTimeP > 0.2f)
                {
                    this.m_LastCountupTimeP = this.m_PressingTimeP;
                    this.AddSaleNum(1);
                }
            }
            else if (this.m_PressingTimeP < 2.0f)
            {
                if (this.m_PressingTimeP - this.m_LastCountupTimeP > 0.1f)
                {
                    this.m_LastCountupTimeP = this.m_PressingTimeP;
                    this.AddSaleNum(1);
                }
            }
            else
            {
                if (this.m_PressingTimeP - this.m_LastCountupTimeP > 0.05f)
                {
                    this.m_LastCountupTimeP = this.m_PressingTimeP;
                    this.AddSaleNum(1);
                }
            }

            // 回していって、上限に達してたり、ゼロになってたら下のフラグも止める
            this.m_PressingFlagP = (this.m_CurrentItemSaleNum < this.m_CurrentItem.num);
        }

        // Same schedule for minus, stepping down, with the hold flag cleared once the count
        // reaches zero.
        if (this.m_PressingFlagM)
        {
            this.m_PressingTimeM += TimeManager.I.DeltaTime3D;
            if (this.m_PressingTimeM < 0.5f) return;

            if (this.m_PressingTimeM < 1.0f)
            {
                if (this.m_PressingTimeM - this.m_LastCountupTimeM > 0.2f)
                {
                    this.m_LastCountupTimeM = this.m_PressingTimeM;
                    this.AddSaleNum(-1);
                }
            }
            else if (this.m_PressingTimeM < 2.0f)
            {
                if (this.m_PressingTimeM - this.m_LastCountupTimeM > 0.1f)
                {
                    this.m_LastCountupTimeM = this.m_PressingTimeM;
                    this.AddSaleNum(-1);
                }
            }
            else
            {
                if (this.m_PressingTimeM - this.m_LastCountupTimeM > 0.05f)
                {
                    this.m_LastCountupTimeM = this.m_PressingTimeM;
                    this.AddSaleNum(-1);
                }
            }

            // 回していって、上限に達してたり、ゼロになってたら下のフラグも止める
            this.m_PressingFlagM = (this.m_CurrentItemSaleNum > 0);
        }
    }
}
