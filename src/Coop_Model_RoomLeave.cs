/*
 * Room leave packet carrying a single token string, typed ROOM_LEAVE.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_RoomLeave クラス.
/// </summary>
public class Coop_Model_RoomLeave : Coop_Model_Base
{
    public string token;

    public Coop_Model_RoomLeave()
    {
        packet_type = PACKET_TYPE.ROOM_LEAVE;
    }
}
