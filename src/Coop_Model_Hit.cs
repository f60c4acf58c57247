using UnityEngine;

/// <summary>
/// Coop_Model_Hit クラス.
/// </summary>
public class Coop_Model_Hit : Coop_Model_Base
{
    public Coop_Model_Hit()
    {
        packet_type = PACKET_TYPE.HIT;
    }
}
