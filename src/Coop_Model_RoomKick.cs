/*
 * Room kick packet carrying a single token string, typed ROOM_KICK.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_RoomKick クラス.
/// </summary>
public class Coop_Model_RoomKick : Coop_Model_Base
{
    public string token;

    public Coop_Model_RoomKick()
    {
        packet_type = PACKET_TYPE.ROOM_KICK;
    }
}
