/*
 * Client action packet carrying one integer action id, typed CLIENT_ACTION on construction.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_ClientAction クラス.
/// </summary>
public class Coop_Model_ClientAction : Coop_Model_Base
{
    public int actionId = 0;

    public Coop_Model_ClientAction()
    {
        packet_type = PACKET_TYPE.CLIENT_ACTION;
    }
}
