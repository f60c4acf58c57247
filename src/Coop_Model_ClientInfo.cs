/*
 * Client info packet carrying a single message string, typed CLIENT_INFO on construction.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_ClientInfo クラス.
/// </summary>
public class Coop_Model_ClientInfo : Coop_Model_Base
{
    public string message;

    public Coop_Model_ClientInfo()
    {
        packet_type = PACKET_TYPE.CLIENT_INFO;
    }
}
