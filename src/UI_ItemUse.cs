/*
 * Shows one stock item with its large image and, after a confirmation, asks the server to use it.
 * Open fills the labels, enables Use only when the stock count is above zero, and loads the image
 * asynchronously. The Use branch of OnButton confirms first, then RequestUseItem covers input,
 * sends the item id, and on success replaces the player's status and stock, calls OnRefresh, and
 * closes after the result dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App;
using App.Network;

/// <summary>
/// アイテム使用UI
/// </summary>
public class UI_ItemUse : MonoBehaviour
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel detailLabel;
    [SerializeField] private UITexture itemTexture;
    [SerializeField] private UIButton useButton;
    [SerializeField] private UISprite useButtonTxtSprite;

    // 現在のアイテム情報
    private ItemModel.Param currentItem = null;

    // 使用に成功した際に実行される
    public System.Action<List<ItemModel.Param>> OnRefresh;

    /// <summary>
    /// オープン
    /// </summary>
    /// <param name="item">アイテム</param>
    public void Open(ItemModel.Param item)
    {
        this.gameObject.SetActive(true);
        this.currentItem = item;
        // ラベル
        this.titleLabel.text = this.currentItem.name;
        this.detailLabel.text = this.currentItem.desc;

        // With a count of 0 the Use button and its collider are disabled and its text sprite turns
        // gray.
        this.useButton.collider.enabled = this.useButton.isEnabled = (this.currentItem.num > 0);
        this.useButtonTxtSprite.color = this.currentItem.num > 0 ? Color.white : Color.gray;
        // 画像
        this.itemTexture.mainTexture = null;
        this.itemTexture.gameObject.SetActive(false);
        StartCoroutine(ResourceManager.I.LoadAsync(this.currentItem.GetLargeImagePath(), this, asset =>
        {
            // Skips the update if the texture was destroyed before the load returned.
            if (this.itemTexture != null)
            {
                this.itemTexture.mainTexture = asset.asset as Texture;
                this.itemTexture.gameObject.SetActive(true);
            }
        }, true, false));
    }

    /// <summary>
    /// クローズ
    /// </summary>
    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    private void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Back":
                {
                    this.Close();
                }
                break;
            case "Button Use":
                {
                    // 選択中のアイテムを使用
                    string message = string.Format(MessageManager.I.GetMessage(Message.Common_msg.ITEM_USE_CONFIRM), this.currentItem.name);
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message,
                    (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            this.RequestUseItem();
                        }
                    });
                }
                break;
        }
    }

    private void RequestUseItem()
    {
        // Covers the screen until the reply arrives; the callback clears it first so its dialogs
        // can be used.
        UIManager.I.CommonUI.FrontalCollider = true;

        ItemUseModel.RequestUse param = new ItemUseModel.RequestUse();
        param.iId = this.currentItem.iId;

        NetworkManager.I.Request<ItemUseModel.RequestUse, ItemUseModel>(ItemUseModel.RequestUse.URL, param,
            (ret) =>
            {
                UIManager.I.CommonUI.FrontalCollider = false;

                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        {
                            // The name is read before the global status and stock are replaced,
                            // and is used in the result message.
                            var name = this.currentItem.name;
                            // The whole status object is replaced from the reply, not single
                            // fields.
                            GlobalDataManager.I.m_Player.status = ret.result.userStatus;
                            GlobalDataManager.I.m_Player.stockItems = ret.result.items;
                            if (OutGameManager.IsValid())
                            {
                                OutGameManager.I.Menu.RefreshTopMenu();
                            }

                            // コールバック.
                            if (this.OnRefresh != null)
                            {
                                // Runs before the result dialog opens, with the stock from the
                                // reply.
                                this.OnRefresh(GlobalDataManager.I.m_Player.stockItems);
                            }

                            SoundManager.I.Play(SoundManager.JINGLE.Continue, false);
                            string message = string.Format(MessageManager.I.GetMessage(Message.Common_msg.ITEM_USE_START), name);
                            UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message,
                                (s) =>
                                {
                                    this.Close();
                                });
                        }
                        break;
                    // An item that cannot be used gets a plain OK dialog with no retry, and the
                    // view stays open.
                    case Error.ERR_ITEM_NOT_USE:
                        {
                            UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                        }
                        break;
                    default:
                        {
                            // Other errors offer a retry of the same request; declining moves to
                            // the Fatal out-game scene.
                            UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                                (sel) =>
                                {
                                    if (sel == Dialog.Result.Yes)
                                    {
                                        this.RequestUseItem();
                                    }
                                    else
                                    {
                                        // メニューへ.
                                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                    }
                                });
                            break;
                        }
                }
            }
            ,""
        );
    }
}
