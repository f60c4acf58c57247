/*
 * Client state packet carrying one integer status (default 0), typed CLIENT_STATE on construction.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_ClientStatus クラス.
/// </summary>
public class Coop_Model_ClientStatus : Coop_Model_Base
{
    public int status = 0;

    public Coop_Model_ClientStatus()
    {
        packet_type = PACKET_TYPE.CLIENT_STATE;
    }
}
