/*
 * Builds and animates the limit-break panel. Setup turns earned stars into rainbow stars and shows
 * the count against the maximum. At the maximum it shows a message; otherwise it clones the
 * template rune button once per exceed cost and lays the clones out in a centered row. Each clone
 * calls back through LimitBreak, which hands the button to m_OnClickRune. Close slides the panel
 * down and then runs m_OnClickCancel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_UnitEnhanceLimitBreakDetail : MonoBehaviour
{
    public enum ResultType
    {
        Rare1Open,
        Rare2Open,
        Rare3Open,
        Rare4Open,
        Crystal,
        Cancel,
    }

    [SerializeField]
    private UI_UnitEnhanceLimitBreakRuneButton m_LimitBreakRuneButton;

    [SerializeField]
    private GameObject m_ButtonRoot;
    [SerializeField]
    private UILabel labelNum;
    [SerializeField]
    private List<UITexture> stars = new List<UITexture>();
    [SerializeField]
    private UILabel maxMessage;

    public Action m_OnClickCancel;
    public Action<UI_UnitEnhanceLimitBreakRuneButton> m_OnClickRune;

    private List<UI_UnitEnhanceLimitBreakRuneButton> buttons = new List<UI_UnitEnhanceLimitBreakRuneButton>();

    public void Setup(UnitModel.Param unit, List<SkillTreeListModel.ExceedCost> exceeds)
    {
        // stars needs at least exceedCnt entries. The component is added only when missing, so
        // repeated calls do not stack it.
        for (var i = 0; i < unit.Card.exceedCnt; i++)
        {
            if (stars[i].GetComponent<RainbowStarIcon>() == null)
            {
                stars[i].gameObject.AddComponent<RainbowStarIcon>();
            }
        }

        labelNum.text = unit.Card.exceedCnt.ToString() + " / " + unit.Card.exceedMaxCnt.ToString();

        if (unit.Card.exceedCnt >= unit.Card.exceedMaxCnt)
        {
            maxMessage.gameObject.SetActive(true);
        }
        else
        {
            maxMessage.gameObject.SetActive(false);

            // The row spans cnt button widths plus a margin between each pair, and startPoint is
            // the first button's center. With 3 costs and width 100, areaW is 3*100+30*2 = 360 and
            // startPoint is -130, so the buttons sit at -130, 0 and 130.
            var cnt = exceeds.Count;
            var space = cnt - 1;

            float width = m_LimitBreakRuneButton.bg.width;

            var margin = 30f;

            var areaW = cnt * width + margin * space;
            var startPoint = -areaW * 0.5f + m_LimitBreakRuneButton.bg.width * 0.5f;

            var i = 0;

            foreach (var cost in exceeds)
            {
                // Each clone gets this panel and its cost right after creation, before its Start
                // runs and reads cost.
                var obj = ((GameObject)Instantiate(m_LimitBreakRuneButton.gameObject)).GetComponent<UI_UnitEnhanceLimitBreakRuneButton>();
                obj.transform.parent = m_ButtonRoot.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(startPoint + i * (width + margin), 0, 0);
                obj.detail = this;
                obj.cost = cost;
                buttons.Add(obj);

                i++;
            }
        }

        // Slides up to y 700 whether or not any buttons were made.
        iTween.MoveTo(gameObject, iTween.Hash("y", 700f, "islocal", true, "time", 0.5f));
    }

    void OnClickBack()
    {
        Close();
    }

    public void LimitBreak(UI_UnitEnhanceLimitBreakRuneButton button)
    {
        if (m_OnClickRune != null) m_OnClickRune(button);
    }

    /// <summary>
    /// m_OnClickCancel fires only after the slide down ends.
    /// </summary>
    public void Close()
    {
        iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "islocal", true, "time", 0.5f, "oncomplete", (Action)(() =>
        {
            if (m_OnClickCancel != null) m_OnClickCancel();
        })));
    }
}
