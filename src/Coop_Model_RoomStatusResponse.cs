/*
 * Room status response packet carrying a list of user id strings, held in ids and exposed as
 * UserIds.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Coop_Model_RoomStatusResponse クラス.
/// </summary>
public class Coop_Model_RoomStatusResponse : Coop_Model_Base
{
    public List<string> ids = new List<string>();
	public List<string> UserIds
    {
        get
        {
            return this.ids;
        }
        set
        {
            // The setter stores the given list reference as is, so assigning null leaves ids null.
            this.ids = value;
        }
    }

    public Coop_Model_RoomStatusResponse()
    {
        packet_type = PACKET_TYPE.ROOM_STATUS_RESPONSE;
    }
}
