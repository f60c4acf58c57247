/*
 * Target packet carrying one target object id, held in the short field ti and exposed as
 * TargetObjectId, typed TARGET.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_Target クラス.
/// </summary>
public class Coop_Model_Target : Coop_Model_Base
{
    public int ti;
    public int TargetObjectId
    {
        get
        {
            return this.ti;
        }
        set
        {
            this.ti = value;
        }
    }

    public Coop_Model_Target()
    {
        packet_type = PACKET_TYPE.TARGET;
    }
}
