/*
 * Shows one card's name, description and icon in a detail panel, fetching the detail from the
 * server first when the card does not yet hold it. Open either draws at once through
 * OpenImmediate, or blocks input, hides the widgets and requests the detail; the reply is merged
 * into m_Card before drawing. A failed request offers a retry that calls Open again, or else
 * leaves for the fatal scene. The close callback given to Open is kept until the back button calls
 * it.
 */
using UnityEngine;
using App.Network;

public class UI_CardDetail : MonoBehaviour
{
    #region SerializeField
    [SerializeField]
    private UITexture m_TextureImage;
    [SerializeField]
    private UILabel m_LabelName;
    [SerializeField]
    private UILabel m_LabelText;

    #endregion

    /// <summary>
    /// Path of the last icon requested, so redrawing a card with the same icon skips the reload.
    /// </summary>
    private string m_LastPath = string.Empty;

    private System.Action<UI_CardDetail> m_OnClose = null;
    public CardModel.Param m_Card;

    public void Open(CardModel.Param card, System.Action<UI_CardDetail> onClose)
    {
        m_Card = card;
        m_OnClose = onClose;

        if (card.IsValidDetail())
        {
            OpenImmediate();
            return;
        }

        // Blocks other input while the request is pending; it is lifted on success or when the
        // player declines the retry, and stays on while the error dialog is up.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        m_LabelName.gameObject.SetActive(false);
        m_LabelText.gameObject.SetActive(false);
        m_TextureImage.gameObject.SetActive(false);

        // Get card detail data from server
        var param = new DeckUserCardDetailSendParam();
        param.ucId = card.ucId;
        Singleton<NetworkManager>.I.Request(DeckUserCardDetailModel.URL, param, (DeckUserCardDetailModel ret) =>
        {
            switch (ret.Error)
            {
                case Error.Success:
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // Adds the fetched detail onto the stored card through the type's + operator,
                    // so OpenImmediate reads the merged data.
                    m_Card += ret.result.cardDetail;

                    OpenImmediate();
                }
                break;

                default:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            // Retrying reruns the whole Open with the original card, which sets
                            // the blocker again and sends a new request.
                            Open(card, onClose);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
                break;
            }
        }, string.Empty);
    }

    private void OpenImmediate()
    {
        m_LabelName.gameObject.SetActive(true);
        m_LabelText.gameObject.SetActive(true);
        m_TextureImage.gameObject.SetActive(true);

        m_LabelName.text = m_Card.name;
        m_LabelText.text = m_Card.desc;

        string path = m_Card.GetImagePath(CardModel.Param.ImageKind.Icon);
        if (m_LastPath != path)
        {
            m_TextureImage.gameObject.SetActive(false);
            m_LastPath = path;

            Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
            {
                // The component may be destroyed before the load finishes, so the callback checks
                // it first.
                if (m_TextureImage != null)
                {
                    m_TextureImage.gameObject.SetActive(true);
                    m_TextureImage.mainTexture = asset.asset as Texture2D;
                }
            },
            true, false);
        }
    }

    private void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Back":
            {
                // 閉じる処理
                if (m_OnClose != null)
                {
                    m_OnClose(this);
                }
            }
            break;
        }
    }
}
