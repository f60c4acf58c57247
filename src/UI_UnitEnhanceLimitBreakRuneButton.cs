/*
 * Shows one limit-break rune cost. On Start it loads the item image and writes the required and
 * held counts; when the player holds too few, it dims the slot and flashes the held count. A click
 * passes this button to the owning detail panel.
 */
using System.Linq;
using UnityEngine;

public class UI_UnitEnhanceLimitBreakRuneButton : MonoBehaviour
{
    public UI_UnitEnhanceLimitBreakDetail detail;
    public SkillTreeListModel.ExceedCost cost;

    public UISprite bg;

    [SerializeField]
    private UITexture item;

    public UILabel num;
    [SerializeField]
    private UISprite black;
    public UILabel stockNum;

    public void Start()
    {
        // Routes the button's click message to this object so that OnClick runs here.
        GetComponent<UIButtonMessage>().target = gameObject;
        item.gameObject.SetActive(false);
        // The image stays hidden until the texture loads; the null checks cover the button being
        // destroyed before then.
        ResourceManager.I.LoadAsyncRequest(
            ItemModel.GetImagePath(cost.iId), this, (asset) =>
            {
                if (item != null)
                {
                    item.mainTexture = asset.asset as Texture2D;
                }
                if (item != null)
                {
                    item.gameObject.SetActive(true);
                }
            },
            true, false);
        num.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.INN_EXCEED_RUNE_REQ_NUM), cost.num);

        // A missing stock entry counts as zero held.
        var stock = GlobalDataManager.I.m_Player.stockItems.Find(i => i.iId == cost.iId);
        int holdNum = stock != null ? stock.num : 0;
        stockNum.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.INN_EXCEED_RUNE_HOLD_NUM), holdNum);

        if (holdNum >= cost.num)
        {
            black.gameObject.SetActive(false);
            stockNum.color = UI_UnitEnhanceTree.stockStringColor;
        }
        else
        {
            black.gameObject.SetActive(true);
            var tc = stockNum.gameObject.AddComponent<TweenColor>();
            tc.from = UI_UnitEnhanceTree.stockStringColor;
            tc.to = Color.red;
            tc.style = UITweener.Style.PingPong;
            tc.duration = 1f;
        }
    }

    public void Update()
    {

    }

    public void OnClick()
    {
        // Does nothing until the detail panel has been assigned.
        if (detail != null) detail.LimitBreak(this);
    }
}
