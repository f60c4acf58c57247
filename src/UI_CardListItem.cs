/*
 * Displays one card as a list row with its stats and icon, and reports clicks on the row to the
 * callback passed to Open.
 */
using UnityEngine;

public class UI_CardListItem : MonoBehaviour
{
    #region SerializeField

    [SerializeField]
    public UILabel m_LabelText;

    [SerializeField]
    private UITexture m_Texture;

    #endregion

    public string Text
    {
        get
        {
            return m_LabelText.text ?? string.Empty;
        }
    }

    public CardModel.Param m_Card;
    private System.Action<UI_CardListItem> m_OnClick;

    public void Open(CardModel.Param card, System.Action<UI_CardListItem> onClick)
    {
        Debug.Log("Enter");
        Debug.Log(m_Card);
        Debug.Log(m_OnClick);

        m_Card = card;
        m_OnClick = onClick;

        // For a card named A with 10 HP and 5 ATK, the label reads A, HP: 10, ATK: 5 and an empty
        // () on four lines.
        m_LabelText.text = string.Format("{0}\nHP: {1}\nATK: {2}\n({3})", card.name, card.hp, card.atk, string.Empty);
        m_Texture.gameObject.SetActive(false);

        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(card.GetImagePath(CardModel.Param.ImageKind.Icon), this, (AssetModel asset) =>
        {
            // A failed load leaves the icon hidden, as it was turned off before loading.
            if (asset.asset == null)
            {
                return;
            }
            Texture2D tex = asset.asset as Texture2D;

            if (m_Texture != null)
            {
                m_Texture.mainTexture = tex;
                m_Texture.gameObject.SetActive(true);
            }
        },
        true, false));
    }

    public void OnButton(GameObject buttonObj)
    {
        Debug.Log("Enter" + name);
        Debug.Log(m_OnClick);
        // Open must have run first, since the click is passed straight to its callback.
        m_OnClick(this);
    }
}
