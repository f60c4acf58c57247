/*
 * Fills the top menu with the player's name, rank, experience, currencies, menu badge and any
 * active boost, reading everything from the shared player data. Refresh fills the labels on
 * enable, and Update re-runs the boost timer every frame. The boost panel hides when no boost is
 * set or the boost has expired, and it picks an icon and text sprite when the category changes.
 * For the Type2 and Type3 categories it cycles the text through exp, gold, soul and rune every
 * five seconds in the ChangeBoostType coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using Message;

public class UI_TopMenu : MonoBehaviour {
    [SerializeField]
    private UIController.UIBadge m_BadgeMenu;
    [SerializeField]
    private UILabel m_LabelRankValue;
    [SerializeField]
    private UILabel m_LabelName;
    [SerializeField]
    private UILabel m_LabelRankName;
    [SerializeField]
    private UISlider m_SliderExp;
    [SerializeField]
    private UILabel m_LabelGold;
    [SerializeField]
    private UILabel m_LabelSoul;
    [SerializeField]
    private UILabel m_LabelCrystal;
    [SerializeField]
    private GameObject m_ObjectBoost;
    [SerializeField]
    private UITexture m_TextureBoostIcon;
    [SerializeField]
    private UISprite m_SpriteBoostType;
    [SerializeField]
    private UISlider m_SliderBoostTime;
    [SerializeField]
    private UILabel m_LabelBoostTime;

    /// <summary>
    /// Category last shown; a change triggers the icon load and text reset in UpdateBoostTimer.
    /// </summary>
    Refer.BoostCategory nowBoostCategory = Refer.BoostCategory.None;
    /// <summary>
    /// Text variant currently displayed; ChangeBoostType steps it forward.
    /// </summary>
    BoostType showBoostType = BoostType.None;
    /// <summary>
    /// Seconds left until the next text change, counted down only for Type2 and Type3.
    /// </summary>
    float waitBoostTime = 0;
    private static readonly float changeBoostTime = 5.0f;
    /// <summary>
    /// Display variants. The Type1 entries map one to one to the Type1 categories, while Type2 and
    /// Type3 each have four entries that ChangeBoostType rotates through.
    /// </summary>
    enum BoostType {
        None,
        Type1_Exp,
        Type1_Mpney,
        Type1_Soul,
        Type1_Rune,
        Type2_Exp,
        Type2_Mpney,
        Type2_Soul,
        Type2_Rune,
        Type3_Exp,
        Type3_Money,
        Type3_Soul,
        Type3_Rune,
    }


    private void OnEnable() {
        Refresh();
    }

    private void Update()
    {
        UpdateBoostTimer();
    }

    /// <summary>
    /// A player who has not changed their name sees "???" and a zero badge. Otherwise the badge
    /// shows presents plus unread messages, so 2 and 3 give 5.
    /// </summary>
    public void Refresh(){
        m_LabelName.text = Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName ? Singleton<GlobalDataManager>.I.m_Player.info.name : "???";
        m_LabelRankName.text = Singleton<GlobalDataManager>.I.m_Player.status.bpName;
        m_SliderExp.value = Singleton<GlobalDataManager>.I.m_Player.status.ExpProgress01;
        m_LabelGold.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");
        m_LabelSoul.text = Singleton<GlobalDataManager>.I.m_Player.status.soul.ToString("#,0");
        m_LabelCrystal.text = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString("#,0");
        int num = Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName ? (Singleton<GlobalDataManager>.I.m_Player.status.presentNum + Singleton<GlobalDataManager>.I.m_Player.status.noReadNum) : 0;
        m_BadgeMenu.SetNum(num);
        UpdateBoostTimer();
        RefreshBrigadeLv();
    }

    public void RefreshBrigadeLv() {
		int brigadelevel = Singleton<GlobalDataManager>.I.m_Player.status.level;

		m_LabelRankValue.text = brigadelevel.ToString();
	}

    /// <summary>
    /// Called from both Update and Refresh, and reads the category from the player's boostType on
    /// each call.
    /// </summary>
    private void UpdateBoostTimer()
    {
        Refer.BoostCategory category = (Refer.BoostCategory)Singleton<GlobalDataManager>.I.m_Player.status.boostType;
        if (category == Refer.BoostCategory.None)
        {
            // Stopped by name, which works because the coroutine is started with the same string.
            StopCoroutine("ChangeBoostType");
            m_ObjectBoost.SetActive(false);
            showBoostType = BoostType.None;
            nowBoostCategory = Refer.BoostCategory.None;
            return;
        }

        TimeSpan span = new System.TimeSpan(Singleton<GlobalDataManager>.I.m_Player.status.BoostEndDate.Ticks - System.DateTime.Now.Ticks);
        if (span.Ticks <= 0)
        {
            StopCoroutine("ChangeBoostType");
            // An expired boost is also cleared in the shared status, so later calls take the None
            // branch.
            Singleton<GlobalDataManager>.I.m_Player.status.boostType = 0;
            m_ObjectBoost.SetActive(false);
            showBoostType = BoostType.None;
            nowBoostCategory = Refer.BoostCategory.None;
            return;
        }
        m_ObjectBoost.SetActive(true);
        // Only a category change reloads the icon and resets the countdown, so the first text
        // stays for a full five seconds before it cycles.
        if (nowBoostCategory != category)
        {
            nowBoostCategory = category;
            switch (category)
            {
                case Refer.BoostCategory.Type1_Exp:
                    showBoostType = BoostType.Type1_Exp;
                    break;
                case Refer.BoostCategory.Type1_Money:
                    showBoostType = BoostType.Type1_Mpney;
                    break;
                case Refer.BoostCategory.Type1_Soul:
                    showBoostType = BoostType.Type1_Soul;
                    break;
                case Refer.BoostCategory.Type1_Rune:
                    showBoostType = BoostType.Type1_Rune;
                    break;
                case Refer.BoostCategory.Type2:
                    showBoostType = BoostType.Type2_Exp;
                    break;
                case Refer.BoostCategory.Type3:
                    showBoostType = BoostType.Type3_Exp;
                    break;
            }
            // The icon stays hidden until the async load returns. The callback checks the texture
            // for null because the menu may be destroyed before the load completes.
            m_TextureBoostIcon.mainTexture = null;
            m_TextureBoostIcon.gameObject.SetActive(false);
            Singleton<ResourceManager>.I.LoadAsyncRequest(ItemModel.GetImagePath(Singleton<GlobalDataManager>.I.m_Player.status.boostItemId), this, (AssetModel asset) => {
                if (m_TextureBoostIcon != null)
                {
                    m_TextureBoostIcon.mainTexture = asset.asset as Texture2D;
                    m_TextureBoostIcon.gameObject.SetActive(true);
                }
            });
            m_SpriteBoostType.spriteName = GetBoostTextSpriteName(showBoostType);
            waitBoostTime = changeBoostTime;
        }
        else if (category == Refer.BoostCategory.Type2 || category == Refer.BoostCategory.Type3)
        {
            // Counts down by the time manager's 3D delta. At zero the fade-and-swap coroutine
            // starts and the countdown restarts at 5 s.
            waitBoostTime -= Singleton<TimeManager>.I.DeltaTime3D;
            if (waitBoostTime <= 0)
            {
                StartCoroutine("ChangeBoostType");
                waitBoostTime = changeBoostTime;
            }
        }
        // Remaining seconds over boostEffectTime, so 1800 s left of 3600 gives 0.5.
        m_SliderBoostTime.value = (float)span.TotalSeconds / Singleton<GlobalDataManager>.I.m_Player.status.boostEffectTime;
        // Shows only the largest nonzero unit: 1 day 3 h reads as 1 day, 2 h 5 min as 2 hours, 45
        // s as 45 seconds. Hours and Minutes are components of the span, not totals.
        if (0 < span.Days)
        {
            m_LabelBoostTime.text = span.Days.ToString() + Singleton<MessageManager>.I.GetMessage(Common_msg.TIME_DAY);
        }
        else if (0 < span.Hours)
        {
            m_LabelBoostTime.text = span.Hours.ToString() + Singleton<MessageManager>.I.GetMessage(Common_msg.TIME_HOUR);
        }
        else if (0 < span.Minutes)
        {
            m_LabelBoostTime.text = span.Minutes.ToString() + Singleton<MessageManager>.I.GetMessage(Common_msg.TIME_MINUTE);
        }
        else
        {
            m_LabelBoostTime.text = span.Seconds.ToString() + Singleton<MessageManager>.I.GetMessage(Common_msg.TIME_SECOND);
        }
    }

    /// <summary>
    /// Fades the text sprite out over 0.2 s, waits the same 0.2 s, moves to the next variant in the
    /// exp, gold, soul, rune loop, then fades it back in. Type1 and None values are left as they
    /// are.
    /// </summary>
    private IEnumerator ChangeBoostType()
    {
        iTween.ValueTo(m_SpriteBoostType.gameObject, iTween.Hash(
                    "from",
                    1.0f,
                    "to",
                    0.0f,
                    "time",
                    0.2f,
                    "onupdate",
                    (Action<float>)((float v) =>
                    {
                        m_SpriteBoostType.alpha = v;
                    })
                ));
        yield return new WaitForSeconds(0.2f);
        switch (showBoostType)
        {
            case BoostType.Type2_Exp:
                showBoostType = BoostType.Type2_Mpney;
                break;
            case BoostType.Type2_Mpney:
                showBoostType = BoostType.Type2_Soul;
                break;
            case BoostType.Type2_Soul:
                showBoostType = BoostType.Type2_Rune;
                break;
            case BoostType.Type2_Rune:
                showBoostType = BoostType.Type2_Exp;
                break;
            case BoostType.Type3_Exp:
                showBoostType = BoostType.Type3_Money;
                break;
            case BoostType.Type3_Money:
                showBoostType = BoostType.Type3_Soul;
                break;
            case BoostType.Type3_Soul:
                showBoostType = BoostType.Type3_Rune;
                break;
            case BoostType.Type3_Rune:
                showBoostType = BoostType.Type3_Exp;
                break;
        }
        m_SpriteBoostType.spriteName = GetBoostTextSpriteName(showBoostType);
        iTween.ValueTo(m_SpriteBoostType.gameObject, iTween.Hash(
                    "from",
                    0.0f,
                    "to",
                    1.0f,
                    "time",
                    0.2f,
                    "onupdate",
                    (Action<float>)((float v) =>
                    {
                        m_SpriteBoostType.alpha = v;
                    })
                ));
    }

    /// <summary>
    /// Type1 and Type2 share the sprites ending in 2, and Type3 uses those ending in 3; None
    /// returns an empty name.
    /// </summary>
    private string GetBoostTextSpriteName(BoostType type)
    {
        string spriteName = string.Empty;
        switch (type)
        {
            case BoostType.Type1_Exp:
            case BoostType.Type2_Exp:
                spriteName = "txt_Boost_exp2";
                break;
            case BoostType.Type3_Exp:
                spriteName = "txt_Boost_exp3";
                break;
            case BoostType.Type1_Mpney:
            case BoostType.Type2_Mpney:
                spriteName = "txt_Boost_gold2";
                break;
            case BoostType.Type3_Money:
                spriteName = "txt_Boost_gold3";
                break;
            case BoostType.Type1_Soul:
            case BoostType.Type2_Soul:
                spriteName = "txt_Boost_soul2";
                break;
            case BoostType.Type3_Soul:
                spriteName = "txt_Boost_soul3";
                break;
            case BoostType.Type1_Rune:
            case BoostType.Type2_Rune:
                spriteName = "txt_Boost_rune2";
                break;
            case BoostType.Type3_Rune:
                spriteName = "txt_Boost_rune3";
                break;
        }

        return spriteName;
    }
}
