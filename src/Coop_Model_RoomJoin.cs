/*
 * Room join packet carrying a single room id string, typed ROOM_JOIN.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_RoomJoin クラス.
/// </summary>
public class Coop_Model_RoomJoin : Coop_Model_Base
{
    public string roomId;

    public Coop_Model_RoomJoin()
    {
        packet_type = PACKET_TYPE.ROOM_JOIN;
    }
}
