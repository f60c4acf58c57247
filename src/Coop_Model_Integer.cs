/*
 * Generic packet carrying a single integer, held in the short field itv and exposed as
 * IntegerValue. The constructor runs the base constructor and then sets the INTEGER type.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_Integer クラス.
/// </summary>
public class Coop_Model_Integer : Coop_Model_Base
{
    public int itv = 0;
    public int IntegerValue
    {
        get
        {
            return this.itv;
        }
        set
        {
            this.itv = value;
        }
    }

    public Coop_Model_Integer()
        : base()
    {
        packet_type = PACKET_TYPE.INTEGER;
    }
}
