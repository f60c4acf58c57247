/*
 * One row of the item list: Setup shows the item's name, its count through the CMN_NUM_X format
 * and an image loaded asynchronously; any button press forwards this row to m_OnClick.
 */
using UnityEngine;
using App;

public class UI_ItemListItem : MonoBehaviour
{
    [SerializeField]
    UILabel m_LabelName;

    [SerializeField]
    UILabel m_LabelNum;

    [SerializeField]
    UITexture m_TextureImage;

    public System.Action<UI_ItemListItem> m_OnClick;
    public ItemModel.Param m_Item;

    //-----------------------------------------------------
    // パブリック関数
    //-----------------------------------------------------

    public void Setup(ItemModel.Param item)
    {
        m_Item = item;

        m_LabelName.text = item.name;
        m_LabelNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), item.num);
        // The image stays hidden until its load finishes, so a reused row never shows the previous
        // item's texture.
        m_TextureImage.mainTexture = null;
        m_TextureImage.gameObject.SetActive(false);
        Singleton<ResourceManager>.I.LoadAsyncRequest(item.GetImagePath(), this, (a) =>
        {
            // Unity reports a destroyed object as null, so a row removed before the load finishes
            // skips the texture update.
            if (m_TextureImage != null)
            {
                m_TextureImage.mainTexture = a.asset as Texture2D;
                m_TextureImage.gameObject.SetActive(true);
            }
        });
    }

    //-----------------------------------------------------
    // コールバック関数
    //-----------------------------------------------------

    public void OnButton(GameObject buttonObj)
    {
        // Passes the whole row, so the handler can read m_Item from it.
        if (m_OnClick != null)
            m_OnClick(this);
    }
}
