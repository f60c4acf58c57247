/*
 * Fills and animates the detail panel for one enhancement-tree node. Setup reads the node's skill
 * cost, the player's soul and rune stock, and the previous node's state, then sets the labels,
 * rune slots, button visibility, layout, and which buttons accept clicks. Open slides the panel up
 * to a height that Setup chose, so Setup must run first; Close slides it back and runs its
 * callback. Clicks on the two confirm buttons reach OnButton, which passes the chosen ResultType
 * and this panel to m_OnClick. The isOpened flag ties Open and Close together, and every helper
 * reads the shared treeItem.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class UI_UnitEnhanceDetail : MonoBehaviour
{
    /// <summary>
    /// Tells the m_OnClick listener which confirm button was pressed.
    /// </summary>
    public enum ResultType
    {
        Normal,
        Crystal,
    }

    [SerializeField]
    private UISprite bg;

    [SerializeField]
    private UIButton m_ButtonOKNormal;
    [SerializeField]
    private CrystalUseButton m_ButtonOKCrystal;
    [SerializeField]
    private UILabel m_LabelStatusMessage;
    [SerializeField]
    private UILabel m_LabelCostSoul;
    [SerializeField]
    private UILabel m_LabelStockSoul;

    [SerializeField]
    private List<UI_UnitEnhanceDetailRune> runes = new List<UI_UnitEnhanceDetailRune>();

    public GameObject backColliderObj;
    public UIPanel panel;

    /// <summary>
    /// Set only when the open tween finishes and cleared when the close tween finishes; Close does
    /// nothing while it is false, including during the opening slide.
    /// </summary>
    private bool isOpened;

    /// <summary>
    /// Tutorial hint finger, kept so that a second CreateFinger call destroys the old one first.
    /// </summary>
    private UI_Finger m_Finger;

    /// <summary>
    /// Receives each confirm click; while it is null, clicks are ignored.
    /// </summary>
    public Action<ResultType, UI_UnitEnhanceDetail> m_OnClick;

    public UI_UnitEnhanceTreeItem treeItem;

    /// <summary>
    /// treeItem and its m_Skill must be set, since every step below reads them. isEnough starts
    /// true and becomes false if the soul or any shown rune falls short; it only feeds the Normal
    /// button's enabled state.
    /// </summary>
    public void Setup(UnitModel.Param unit, UI_UnitEnhanceTreeItem treeItem)
    {
        this.treeItem = treeItem;

        bool isEnough = true;

        int NEED_SOUL = treeItem.m_Skill.learnCost.soul;
        m_LabelCostSoul.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.CMN_NUM_X), NEED_SOUL);

        int HOLD_SOUL = GlobalDataManager.I.m_Player.status.soul;
        m_LabelStockSoul.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_SOUL), HOLD_SOUL);
        var soulTC = m_LabelStockSoul.GetComponent<TweenColor>();
        // Enough soul removes any earlier flashing tween and restores the normal color. Too little
        // soul adds a tween that ping-pongs between the normal color and red over one second,
        // reusing one left by an earlier Setup.
        if (HOLD_SOUL >= NEED_SOUL)
        {
            if (soulTC != null) Destroy(soulTC);
            m_LabelStockSoul.color = UI_UnitEnhanceTree.stockStringColor;
        }
        else
        {
            if (soulTC == null)
            {
                soulTC = m_LabelStockSoul.gameObject.AddComponent<TweenColor>();
                soulTC.from = UI_UnitEnhanceTree.stockStringColor;
                soulTC.to = Color.red;
                soulTC.style = UITweener.Style.PingPong;
                soulTC.duration = 1f;
            }
            isEnough = false;
        }

        var costItems = treeItem.m_Skill.learnCost.items;

        // Shows the slot but hides its image until the texture arrives. The callback checks that
        // the slot still exists, because it may be destroyed before the load finishes.
        Action<UI_UnitEnhanceDetailRune, ItemModel.Param> readRune = (v, cost) =>
        {
            v.gameObject.SetActive(true);
            v.rune.mainTexture = null;
            v.rune.gameObject.SetActive(false);
            ResourceManager.I.LoadAsyncRequest(cost.GetImagePath(), this, (asset) =>
            {
                if (v != null && v.rune != null)
                {
                    v.rune.mainTexture = asset.asset as Texture2D;
                    v.rune.gameObject.SetActive(true);
                }
            }, true, false);
        };

        // Pairs each rune slot with the cost item at the same index. With 3 slots and 2 cost
        // items, slots 0 and 1 are filled and slot 2 is hidden; cost items past the last slot are
        // not shown.
        foreach (var me in runes.Select((v, i) => new { v, i }))
        {
            if (me.i < costItems.Count)
            {
                var cost = costItems[me.i];
                readRune(me.v, cost);

                // A missing stock entry counts as holding zero.
                var stock = GlobalDataManager.I.m_Player.stockItems.Find(i => i.iId == cost.iId);
                int holdNum = stock != null ? stock.num : 0;
                me.v.needNum.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.CMN_NUM_X), cost.num);
                me.v.stockNum.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_RUNE), holdNum);

                var tc = me.v.stockNum.GetComponent<TweenColor>();
                // Enough runes hides the dark overlay. A shortfall shows the overlay, flashes the
                // held count and marks the cost as unmet.
                if (holdNum >= cost.num)
                {
                    Destroy(tc);
                    me.v.black.gameObject.SetActive(false);
                    me.v.stockNum.color = UI_UnitEnhanceTree.stockStringColor;
                }
                else
                {
                    me.v.black.gameObject.SetActive(true);
                    if (tc == null) tc = me.v.stockNum.gameObject.AddComponent<TweenColor>();
                    tc.from = UI_UnitEnhanceTree.stockStringColor;
                    tc.to = Color.red;
                    tc.style = UITweener.Style.PingPong;
                    tc.duration = 1f;
                    isEnough = false;
                }

            }
            else
            {
                me.v.gameObject.SetActive(false);
            }
        }

        Color color;
        // Text and color come from the previous node's state; the color is replaced below when
        // this skill is already learned.
        m_LabelStatusMessage.text = GetStatusMessage(treeItem.m_PrevItem, out color);
        m_LabelStatusMessage.color = color;

        // A learnStatus of 2 counts as learned, here and in IsPrevItemLearned. Both buttons are
        // hidden and the background shrinks to 320, so Open slides up less.
        if (treeItem.m_Skill.learnStatus == 2)
        {
            m_LabelStatusMessage.color = new Color(0, 0.5f, 0, 1);
            m_ButtonOKCrystal.gameObject.SetActive(false);
            m_ButtonOKNormal.gameObject.SetActive(false);
            bg.height = 320;
        }
        else
        {
            // A crystal price puts the two buttons side by side at x -166 and 166; without one,
            // the Normal button is centered.
            if (treeItem.m_Skill.learnCost.crystalNum > 0)
            {
                m_ButtonOKCrystal.num.text = treeItem.m_Skill.learnCost.crystalNum.ToString();
                m_ButtonOKCrystal.gameObject.SetActive(true);
                m_ButtonOKCrystal.transform.localPosition = new UnityEngine.Vector3(-166, -360, 0);
                m_ButtonOKNormal.gameObject.SetActive(true);
                m_ButtonOKNormal.transform.localPosition = new UnityEngine.Vector3(166, -360, 0);
                bg.height = 450;
            }
            else
            {
                m_ButtonOKCrystal.gameObject.SetActive(false);
                m_ButtonOKNormal.gameObject.SetActive(true);
                m_ButtonOKNormal.transform.localPosition = new UnityEngine.Vector3(0, -360, 0);
                bg.height = 450;
            }
        }
    

        // If the previous node is not learned, both buttons are disabled. Otherwise Normal needs
        // every cost met and learnStatus 1, while the Crystal button is enabled without a stock
        // check. The collider is set together with the button state, so a disabled button also
        // stops receiving touches.
        if (IsPrevItemLearned() == false)
        {
            m_ButtonOKNormal.collider.enabled = m_ButtonOKNormal.isEnabled = false;
            m_ButtonOKCrystal.collider.enabled = m_ButtonOKCrystal.button.isEnabled = false;
        }
        else
        {
            m_ButtonOKNormal.collider.enabled = m_ButtonOKNormal.isEnabled = isEnough && (treeItem.m_Skill.learnStatus == 1);
            m_ButtonOKCrystal.collider.enabled = m_ButtonOKCrystal.button.isEnabled = true;
        }

        // During the enhancement tutorial, a pointer finger is attached to the Normal button.
        if (GlobalDataManager.I.m_Tutorial.IsUnitEnahnaceTutorial())
        {
            CreateFinger(m_ButtonOKNormal.gameObject);
        }
    }

    /// <summary>
    /// Matches the background width to the panel, then slides up by bg.height in local space over
    /// 0.5 seconds.
    /// </summary>
    public void Open()
    {
        bg.width = (int)panel.width;

        iTween.MoveTo(gameObject, iTween.Hash("y", bg.height, "islocal", true, "time", 0.5f, "oncomplete", (Action)(() =>
        {
            isOpened = true;
        })));
    }

    /// <summary>
    /// Slides back to y 0; onComplete runs before isOpened is cleared.
    /// </summary>
    public void Close(Action onComplete)
    {
        if (isOpened == false) return;

        iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "islocal", true, "time", 0.5f, "oncomplete", (Action)(() =>
        {
            if (onComplete != null) onComplete();
            isOpened = false;
        })));
    }

    /// <summary>
    /// スキル説明文
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    string GetDesc(UnitModel.Param unit)
    {
        var desc = string.Empty;
        switch (treeItem.m_Skill.type)
        {
            // 基本ステータス
            case 0:
                desc += "";
                break;
            // HP / SP / ATK / DEF / HIT / AGI
            case 1:
                desc += "パラメータ　上昇\n";
                // effectType is cast to Refer.ParameterType here but matched as a plain number in
                // case 2.
                switch ((Refer.ParameterType)treeItem.m_Skill.effectType)
                {
                    case Refer.ParameterType.Hp:
                        desc += "HP " + unit.HP + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.HP + treeItem.m_Skill.baseVal) + "\n";
                        break;

                    case Refer.ParameterType.Sp:
                        desc += "SP " + unit.SP + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.SP + treeItem.m_Skill.baseVal) + "\n";
                        break;

                    case Refer.ParameterType.Atk:
                        desc += "攻撃 " + unit.Atk + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Atk + treeItem.m_Skill.baseVal) + "\n";
                        break;

                    case Refer.ParameterType.Def:
                        desc += "防御 " + unit.Def + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Def + treeItem.m_Skill.baseVal) + "\n";
                        break;

                    case Refer.ParameterType.Hit:
                        desc += "命中 " + unit.Hit + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Hit + treeItem.m_Skill.baseVal) + "\n";
                        break;

                    case Refer.ParameterType.Agi:
                        desc += "回避 " + unit.Agi + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Agi + treeItem.m_Skill.baseVal) + "\n";
                        break;
                }
                break;
            // 妨害無効
            case 2:
                desc += "状態異常耐性　獲得\n";
                switch (treeItem.m_Skill.effectType)
                {
                    case 0: break;
                    case 1: // 炎上無効
                        desc += "炎上耐性 " + unit.Card.flameBlock + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Card.flameBlock + treeItem.m_Skill.baseVal) + "\n";
                        break;
                    case 2: // 鈍足無効
                        desc += "鈍重耐性 " + unit.Card.slowBlock + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Card.slowBlock + treeItem.m_Skill.baseVal) + "\n";
                        break;
                    case 3: // 感電無効
                        desc += "感電耐性 " + unit.Card.shockBlock + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Card.shockBlock + treeItem.m_Skill.baseVal) + "\n";
                        break;
                    case 4: // 毒無効
                        desc += "毒耐性 " + unit.Card.poisonBlock + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Card.poisonBlock + treeItem.m_Skill.baseVal) + "\n";
                        break;
                    case 5: // 暗闇無効
                        desc += "暗闇耐性 " + unit.Card.darkBlock + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Card.darkBlock + treeItem.m_Skill.baseVal) + "\n";
                        break;
                    case 6: // 凍結無効
                        desc += "凍結耐性 " + unit.Card.freezeBlock + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Card.freezeBlock + treeItem.m_Skill.baseVal) + "\n";
                        break;
                }
                break;
            // コンボ数
            case 3:
                desc += "コンボ数　解放";
                desc += "コンボ数 " + unit.Card.comboLevel + " + " + treeItem.m_Skill.baseVal + " -> " + (unit.Card.comboLevel + treeItem.m_Skill.baseVal) + "\n";
                break;
            // パッシブスキル
            case 4:
                desc += "パッシブスキル　獲得";
                desc += treeItem.m_Skill.effectTypeName;
                break;
            // アクティブスキル
            case 5:
                desc += "アクティブスキル　獲得";
                desc += treeItem.m_Skill.effectTypeName;
                break;
            // リーダースキル
            case 6:
                desc += "リーダースキル　獲得";
                desc += treeItem.m_Skill.effectTypeName;
                break;
            default:
                desc += "";
                break;
        }
        return desc;
    }
    /// <summary>
    /// 前スキルの解放状況を取得
    /// </summary>
    bool IsPrevItemLearned()
    {
        // A node with no predecessor counts as unlocked.
        if (treeItem.m_PrevItem == null) return true;
        return (treeItem.m_PrevItem.m_Skill.learnStatus == 2);
    }

	/// <summary>
	/// Same soul test as Setup, without touching any labels.
	/// </summary>
	bool IsEnoughSoul()
	{
        var NEED_SOUL = treeItem.m_Skill.learnCost.soul;
        var HOLD_SOUL = GlobalDataManager.I.m_Player.status.soul;
		return HOLD_SOUL >= NEED_SOUL;
	}

	/// <summary>
	/// Uses the same slot-index pairing as Setup, so only cost items that have a slot are tested;
	/// returns false at the first shortfall.
	/// </summary>
	bool IsEnoughRune()
	{
        var costItems = treeItem.m_Skill.learnCost.items;

		foreach (var me in runes.Select((v, i) => new { v, i }))
        {
            if (me.i < costItems.Count)
            {
                var cost = costItems[me.i];
                
                var stock = GlobalDataManager.I.m_Player.stockItems.Find(i => i.iId == cost.iId);
                int holdNum = stock != null ? stock.num : 0;

				if (holdNum < cost.num)
				{
					return false;
				}
			}
        }

		return true;
	}



    ////////////////////////////////////////////////
    UI_Finger CreateFinger(GameObject parent)
    {
        // Keeps at most one finger alive.
        if (m_Finger != null)
        {
            Destroy(m_Finger.gameObject);
            m_Finger = null;
        }

        // Loaded from Resources on each call and parented at the target's origin with unit scale,
        // so it follows the target.
        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_Finger = obj.GetComponent<UI_Finger>();
        return m_Finger;
    }

    ////////////////////////////////////////////////

    void OnButton(GameObject buttonObj)
    {
        // Dispatch goes by GameObject name, so renaming either button in the scene stops its
        // clicks from reaching m_OnClick. Any other name is ignored.
        switch (buttonObj.name)
        {
            case "Button OK Normal":
                if (m_OnClick != null) m_OnClick(ResultType.Normal, this);
                break;

            case "Button OK Crystal":
                if (m_OnClick != null) m_OnClick(ResultType.Crystal, this);
                break;
        }
    }

    private void Update()
	{
	}
}
