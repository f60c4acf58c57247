/*
 * Heal message built from a HealData and turned back into one. Short public fields hold the
 * values, and the properties wrap them, storing the target enum as an int.
 */
using UnityEngine;

public class Coop_Model_Heal : Coop_Model_Base
{
    public int hv;//HealValue
    public bool idf;//IsDrawFont
    public int tt;//TargetType

    //-----------------------------------------------------------------
    public Coop_Model_Heal()
    {
        packet_type = PACKET_TYPE.HEAL;
    }

    //-----------------------------------------------------------------
    public Coop_Model_Heal(HealData heal) : this()
    {
        // Copies each value through the properties, so the target is stored in tt as its integer
        // value.
        HealValue = heal.HealValue;
        IsDrawFont = heal.IsDrawFont;
        TargetType = heal.TargetType;
    }

    //-----------------------------------------------------------------
    public int HealValue
    {
        set
        {
            hv = value;
        }
        get
        {
            return hv;
        }
    }
    public bool IsDrawFont
    {
        set
        {
            idf = value;
        }
        get
        {
            return idf;
        }
    }
    public Refer.AttackTarget TargetType
    {
        set
        {
            // Casting back in the getter returns any stored int as the enum, even one without a
            // named member.
            tt = (int)value;
        }
        get
        {
            return (Refer.AttackTarget)tt;
        }
    }

    //-----------------------------------------------------------------
    public HealData ConvertToHealData()
    {
        // Rebuilds a HealData from the stored values, undoing the HealData constructor.
        HealData ret = new HealData(HealValue, IsDrawFont, TargetType);
        return ret;
    }
}
