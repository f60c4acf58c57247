/*
 * Room status request packet carrying one room id, held in the short field rid and exposed as
 * RoomId. The constructor sets the ROOM_STATUS_REQUEST type.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_RoomStatusRequest クラス.
/// </summary>
public class Coop_Model_RoomStatusRequest : Coop_Model_Base
{
    public string rid;
    public string RoomId
    {
        get
        {
            return this.rid;
        }
        set
        {
            this.rid = value;
        }
    }

    public Coop_Model_RoomStatusRequest()
    {
        packet_type = PACKET_TYPE.ROOM_STATUS_REQUEST;
    }
}
