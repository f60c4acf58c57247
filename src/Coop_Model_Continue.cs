/*
 * Message stating which player continued after defeat; construction tags it with the CONTINUE
 * packet type.
 */
using UnityEngine;

/// <summary>
/// コンティニュー
/// </summary>
public class Coop_Model_Continue : Coop_Model_Base
{
    //誰がコンティニューしたか
    public int playerId;

    //-----------------------------------------------------------------
    public Coop_Model_Continue()
    {
        packet_type = PACKET_TYPE.CONTINUE;
    }
}
