/*
 * Position packet carrying a world position and a float direction, both zero by default.
 */
using UnityEngine;

public class Coop_Model_Position : Coop_Model_Base
{
    public Vector3 position = Vector3.zero;
    public float direction = 0f;

    public Coop_Model_Position()
    {
        packet_type = PACKET_TYPE.POSITION;
    }
}
