/*
 * Lists server-provided serial code entries and sends whichever code the player submits. Open
 * shows the panel and starts a coroutine that clears old rows, requests the serial list, waits
 * frame by frame for the reply, then stacks one row per entry downward, with an invite-code row
 * first only while the player has not entered one yet. Each row's submit goes through
 * OnSendSerial, which picks the invite or serial request by row type. Every request sets
 * CommonUI.FrontalCollider while in flight; input errors show an OK dialog and leave the panel
 * open, other errors offer a retry or move to the fatal scene. Close destroys the rows, hides the
 * panel and fires the stored completion callback once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App;
using App.Network;
using Message;

public class UI_InputSerial : MonoBehaviour
{
    [SerializeField]
    GameObject m_ListObject;

    /// <summary>
    /// Set by Open and invoked by Close, which then clears it, so a second Close without a new Open
    /// calls nothing.
    /// </summary>
    System.Action completeCallback;

    /// <summary>
    /// Gap added under each row when stacking: a row with Height 100 moves the next row's y down by
    /// 130.
    /// </summary>
    const int ItemOffset = 30;

    /// <summary>
    /// Rows owned by this panel; DestroySerialList empties it so reopening never leaves duplicate
    /// rows.
    /// </summary>
    List<UI_SerialCodeListItem> listItems = new List<UI_SerialCodeListItem>();

    //-----------------------------------------------------
    // パブリック
    //-----------------------------------------------------

    public void Open(System.Action onComplete)
    {
        gameObject.SetActive(true);
        this.completeCallback = onComplete;
        // The rows arrive asynchronously, so the panel is visible for a few frames before any row
        // appears.
        StartCoroutine(SetupSerialList());
    }
    public void Close()
    {
        DestroySerialList();
        gameObject.SetActive(false);
        if (completeCallback != null)
            completeCallback();
        completeCallback = null;
    }

    IEnumerator SetupSerialList()
    {
        //  リストを一回空にする
        DestroySerialList();

        //  シリアル情報を取得
        SerialListModel.Param serialList = null;
        RequestSerialList((SerialListModel.Param ret) =>
        {
            serialList = ret;
        });
        // serialList stays null until a successful reply; while a failure dialog is retrying, the
        // coroutine just keeps waiting here.
        while (serialList == null)
        {
            yield return new WaitForEndOfFrame();
        }

        //  セットアップ処理
        UI_SerialCodeListItem item = null;
        Vector3 pos = Vector3.zero;

        // 招待コード入力欄
        if (false == Singleton<GlobalDataManager>.I.m_Player.info.inputInviteFlag)
        {
            item = CreateListItem(pos);
            item.Setup(0, Singleton<MessageManager>.I.GetMessage(Common_msg.SYS_SERIAL_INVITE), string.Empty,
                        UI_SerialCodeListItem.SerialType.Invite,
                        (id, serial, type) =>
                        {
                            OnSendSerial(id, serial, type);
                        }
                    );
            // y is lowered after each row, so the next row sits below it by its height plus
            // ItemOffset.
            pos.y -= item.Height + ItemOffset;
            listItems.Add(item);
        }

        // Serial rows follow the invite row (if any), passing each serial's server id, name and
        // end date to the row.
        foreach (SerialListModel.Serial serial in serialList.serials)
        {
            item = CreateListItem(pos);
            item.Setup(serial.id, serial.name, serial.endDate.date, UI_SerialCodeListItem.SerialType.Serial,
                       (id, serialCode, type) =>
                       {
                           OnSendSerial(id, serialCode, type); 
                       }
                   );
            pos.y -= item.Height + ItemOffset;
            listItems.Add(item);
        }
    }
    UI_SerialCodeListItem CreateListItem(Vector3 pos)
    {
        GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_SerialCodeListItem")) as GameObject;
        // Reparenting keeps the world transform, so local position, scale and rotation are reset
        // afterwards to place the row relative to the list.
        obj.transform.parent = m_ListObject.transform;
        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
        return obj.GetComponent<UI_SerialCodeListItem>();
    }
    void DestroySerialList()
    {
        // Destroy only takes effect at frame end, but the list is cleared at once, so new rows
        // added this frame are never destroyed by mistake.
        foreach (UI_SerialCodeListItem item in this.listItems)
        {
            GameObject.Destroy(item.gameObject);
        }
        listItems.Clear();
    }

    //-----------------------------------------------------
    // コールバック関数
    //----------------------------------------------------- 
    
    void OnButton(GameObject buttonObj)
    {
        // NGUI button events arrive here by GameObject name; only the close button is handled.
        switch (buttonObj.name)
        {
            case "ButtonClose":
                Close();
                break;
        }
    }

    void OnSendSerial(int id, string serial, UI_SerialCodeListItem.SerialType type)
    {
        // Invite rows send only the code; every other row type is sent as a serial with its id.
        if (type == UI_SerialCodeListItem.SerialType.Invite)
        {
            //  招待コード
            RequestInviteCode(serial);
        }
        else
        {
            //  レアコード
            RequestSerialCode(id, serial);
        }
    }
    
    //-----------------------------------------------------
    // 通信処理
    //----------------------------------------------------- 
    
    void RequestSerialList(System.Action<SerialListModel.Param> onComplete)
    {
        // Raised before the request and lowered first thing in the reply callback, so it is
        // cleared on both success and failure.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<SerialListModel>(SerialListModel.URL, ret =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            if (ret.Error == Error.None)
            {
                if (onComplete != null)
                    onComplete(ret.result);
            }
            else
            {
                // On failure Yes repeats the same request with the same callback, so the waiting
                // coroutine still receives the result; No leaves for the fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                    {
                        if(sel == Dialog.Result.Yes)
                        {
                            RequestSerialList(onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    }
                );
            }
        });
    }
    /// <summary>
    /// A successful serial input shows the server's own message, and closing that dialog closes the
    /// panel, which fires the completion callback.
    /// </summary>
    void RequestSerialCode(int id, string serial)
    {
        SerialInputModel.Request request = new SerialInputModel.Request();
        request.id   = id;
        request.code = serial;
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<SerialInputModel.Request, SerialInputModel>(SerialInputModel.Request.URL, request, ret =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            switch (ret.Error)
            {
                //  成功
                case Error.None:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.result.message,
                            (sel) =>
                            {
                                Close();
                            }
                        );
                    }
                    break;

                //  エラーダイアローグを表示して終了
                case Error.ERR_USER_CODE_ALREADY_USED_CODE:
                case Error.ERR_USER_CODE_IS_TOO_SHORT:
                case Error.ERR_USER_CODE_IS_TOO_LONG:
                case Error.ERR_USER_CODE_HAS_CANNOT_USE_CHARACTER:
                case Error.ERR_USER_CODE_NOT_FOUND:
                case Error.ERR_USER_LOGINBONUS:

                case Error.ERR_USER_ALREADY_EXIST_INVITE_CODE:

                case Error.ERR_SERIAL_EMPTY_ID:
                case Error.ERR_SERIAL_EMPTY_CODE:
                case Error.ERR_SERIAL_NOT_INPUT_PERIOD:
                case Error.ERR_SERIAL_INPUT_LOCK:
                case Error.ERR_SERIAL_CODE_IS_INVALID:
                case Error.ERR_SERIAL_CODE_IS_ALREADY_USED:
                    {
                        // A null callback leaves the panel open, so the player can correct the
                        // code and submit again.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                    }
                    break;

                //  エラーダイアローグを表示してリトライ
                default:
                    {
                        // Any error not listed is treated as retryable: Yes resends the same id
                        // and code.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestSerialCode(id, serial);
                                }
                                else
                                {
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            }
                        );
                    }
                    break;
            }
        });
    }
    /// <summary>
    /// Sends only the invite code; on success the reply replaces the player info, which is where
    /// SetupSerialList reads the invite flag.
    /// </summary>
    void RequestInviteCode(string serial)
    {
        UserInfoModel.RequestInputInviteCode request = new UserInfoModel.RequestInputInviteCode();
        request.inviteCode = serial;
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<UserInfoModel.RequestInputInviteCode, UserInfoModel>(UserInfoModel.RequestInputInviteCode.URL, request, ret =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            switch (ret.Error)
            {
                //  成功
                case Error.None:
                    {
                        Singleton<GlobalDataManager>.I.m_Player.info = ret.result;

                        // Unlike the serial path, the success text comes from the local message
                        // table, not the reply.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.SYS_SERIAL_COMPLETE),
                            (sel) =>
                            {
                                Close();
                            }
                        );
                    }
                    break;

                //  エラーダイアローグを表示して終了
                case Error.ERR_USER_CODE_ALREADY_USED_CODE:
                case Error.ERR_USER_CODE_IS_TOO_SHORT:
                case Error.ERR_USER_CODE_IS_TOO_LONG:
                case Error.ERR_USER_CODE_HAS_CANNOT_USE_CHARACTER:
                case Error.ERR_USER_CODE_NOT_FOUND:
                case Error.ERR_USER_LOGINBONUS:

                case Error.ERR_USER_ALREADY_EXIST_INVITE_CODE:

                case Error.ERR_SERIAL_EMPTY_ID:
                case Error.ERR_SERIAL_EMPTY_CODE:
                case Error.ERR_SERIAL_NOT_INPUT_PERIOD:
                case Error.ERR_SERIAL_INPUT_LOCK:
                case Error.ERR_SERIAL_CODE_IS_INVALID:
                case Error.ERR_SERIAL_CODE_IS_ALREADY_USED:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                    }
                    break;

                //  エラーダイアローグを表示してリトライ
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestInviteCode(serial);
                                }
                                else
                                {
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            }
                        );
                    }
                    break;
            }
        });
    }
}
