using UnityEngine;

/// <summary>
/// Coop_Model_Collide クラス.
/// </summary>
public class Coop_Model_Collide : Coop_Model_Base
{
    // 衝突相手のオブジェクト
    public int anotherObjectId;

    public Coop_Model_Collide()
    {
        packet_type = PACKET_TYPE.COLLIDE;
    }
}
