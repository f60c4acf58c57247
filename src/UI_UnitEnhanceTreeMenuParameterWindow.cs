/*
 * Shows the unit's HP, SP, Atk, Def, Hit and combo level in the Parameter menu, and overlays
 * previews of the value a skill or the next limit break would give. Update rewrites the current
 * values every frame and then calls UpdatePosition, which shifts each current value left when its
 * add-value label has text. The PreviewOn overloads fill the add-value labels or recolor the
 * current values. Rows are found through the private ParameterType enum, used as an index into the
 * parameters list.
 */
using UnityEngine;

/// <summary>
/// 基本パラメータ表示
/// </summary>
public class UI_UnitEnhanceTreeMenuParameterWindow : UI_UnitEnhanceTreeMenuWindowBase 
{
	void Start () 
	{
	}
	
	void Update () 
	{
        // Current values are rewritten every frame from the shared unit, so they follow SetUnit
        // without further calls.
        parameters[(int)ParameterType.HP].currentValue.text = this.unit.HP.ToString();
        parameters[(int)ParameterType.SP].currentValue.text = this.unit.SP.ToString();
        parameters[(int)ParameterType.Atk].currentValue.text = this.unit.Atk.ToString();
        parameters[(int)ParameterType.Def].currentValue.text = this.unit.Def.ToString();
        parameters[(int)ParameterType.Hit].currentValue.text = this.unit.Hit.ToString();
        parameters[(int)ParameterType.Combo].currentValue.text = this.unit.Card.comboLevel.ToString();

        UpdatePosition();
	}

    void UpdatePosition()
    {
        foreach (UI_UnitEnhanceTreeMenuParameter p in this.parameters)
        {
            // Rows without added text sit at the origin. Other rows move left by the add label's
            // width to make room for it.
            if (string.IsNullOrEmpty(p.addValue.text))
            {
                p.currentValue.transform.localPosition = Vector3.zero;
            }
            else
            {
                p.currentValue.transform.localPosition = new Vector3(-p.addValue.width, 0f, 0f);
            }
        }
    }

    public override void PreviewOn(UI_UnitEnhanceTreeItem item)
    {
        base.PreviewOn(item);

        Refer.ParameterType effectType = Refer.ParameterType.Hp;

        // A combo skill targets the combo row. When learnStatus is 2, the current value only takes
        // the add label's color. Otherwise the preview shows the sum: comboLevel 2 with baseVal 1
        // gives " → 3".
        if (item.m_Skill.type == 3) // コンボ
        {
            UI_UnitEnhanceTreeMenuParameter p = parameters[(int)ParameterType.Combo];
            if (item.m_Skill.learnStatus == 2)
            {
                p.currentValue.color = p.addValue.color;
            }
            else
            {
                p.addValue.gameObject.SetActive(true);
                p.addValue.text = " → " + (this.unit.Card.comboLevel + item.m_Skill.baseVal).ToString();
                p.currentValue.transform.localPosition = new Vector3(-p.addValue.width, 0f, 0f);
            }
        }
        else
        {
            if (0 == item.m_Skill.effectType)     // 異常
                return;

            // Other skills cast effectType to Refer.ParameterType. GetParameter returns null for
            // types without a row, which ends the preview.
            effectType = (Refer.ParameterType)item.m_Skill.effectType;
            UI_UnitEnhanceTreeMenuParameter p = this.GetParameter(effectType);

            if (p == null)
            {
                return;
            }
            if (item.m_Skill.learnStatus == 2)
            {
                p.currentValue.color = p.addValue.color;
            }
            else
            {
                p.addValue.gameObject.SetActive(true);
                // The preview shows the current stat plus baseVal; for example, HP 1200 with
                // baseVal 50 shows " → 1250".
                switch (effectType)
                {
                    case Refer.ParameterType.Hp:
                        p.addValue.text = " → " + (this.unit.HP + item.m_Skill.baseVal).ToString();
                        break;
                    case Refer.ParameterType.Sp:
                        p.addValue.text = " → " + (this.unit.SP + item.m_Skill.baseVal).ToString();
                        break;
                    case Refer.ParameterType.Atk:
                        p.addValue.text = " → " + (this.unit.Atk + item.m_Skill.baseVal).ToString();
                        break;
                    case Refer.ParameterType.Def:
                        p.addValue.text = " → " + (this.unit.Def + item.m_Skill.baseVal).ToString();
                        break;
                    case Refer.ParameterType.Hit:
                        p.addValue.text = " → " + (this.unit.Hit + item.m_Skill.baseVal).ToString();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Maps Refer.ParameterType onto this window's row order; any other value gives null.
    /// </summary>
    UI_UnitEnhanceTreeMenuParameter GetParameter(Refer.ParameterType paramType)
    {
        switch (paramType)
        {
            case Refer.ParameterType.Hp:
                return parameters[(int)ParameterType.HP];
            case Refer.ParameterType.Sp:
                return parameters[(int)ParameterType.SP];
            case Refer.ParameterType.Atk:
                return parameters[(int)ParameterType.Atk];
            case Refer.ParameterType.Def:
                return parameters[(int)ParameterType.Def];
            case Refer.ParameterType.Hit:
                return parameters[(int)ParameterType.Hit];
        }
        return null;
    }

    public override void PreviewOn(int exceedNum, SkillTreeListModel.ExceedAddParam exceed)
    {
        base.PreviewOn(exceedNum, exceed);

        // With exceedNum 4 or more, every row except combo is tinted light green and no add values
        // are written. Below 4, each stat row shows current plus that step's gain, so Atk 300 with
        // exceed.atk 20 gives " → 320". The combo row gets empty text and is not activated.
        if (4 <= exceedNum)
        {
            foreach (UI_UnitEnhanceTreeMenuParameter p in this.parameters)
            {
                if (p == this.parameters[(int)ParameterType.Combo])
                    continue;

                p.currentValue.color = new Color(0.5f, 1.0f, 0.5f, 1.0f);
            }
        }
        else
        {
            parameters[(int)ParameterType.HP].addValue.text = " → " + (this.unit.HP + exceed.hp).ToString();
            parameters[(int)ParameterType.SP].addValue.text = " → " + (this.unit.SP + exceed.sp).ToString();
            parameters[(int)ParameterType.Atk].addValue.text = " → " + (this.unit.Atk + exceed.atk).ToString();
            parameters[(int)ParameterType.Def].addValue.text = " → " + (this.unit.Def + exceed.def).ToString();
            parameters[(int)ParameterType.Hit].addValue.text = " → " + (this.unit.Hit + exceed.hit).ToString();
            parameters[(int)ParameterType.Combo].addValue.text = string.Empty;

            foreach (UI_UnitEnhanceTreeMenuParameter p in this.parameters)
            {
                if (string.IsNullOrEmpty(p.addValue.text))
                    continue;

                p.addValue.gameObject.SetActive(true);
            }
        }

        // Positions are recomputed so the new add labels fit; Update also repeats this every
        // frame.
        UpdatePosition();
    }

    public override void PreviewOff()
    {
        base.PreviewOff();
    }

    /// <summary>
    /// Gives the order of rows in the parameters list; each value is an index into it. Max is never
    /// used as an index in this class.
    /// </summary>
    enum ParameterType
    {
        Atk,
        Hit,
        SP,
        HP,
        Def,
        Combo,

        Max,
    }
}
