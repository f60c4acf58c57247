/*
 * SP packet carrying one integer held in the field sp and exposed as SP, typed SP on construction.
 */
using UnityEngine;

/// <summary>
/// Coop_Model_Sp クラス.
/// </summary>
public class Coop_Model_Sp : Coop_Model_Base
{
    public int sp;
    public int SP
    {
        get
        {
            return this.sp;
        }
        set
        {
            this.sp = value;
        }
    }

    public Coop_Model_Sp()
    {
        packet_type = PACKET_TYPE.SP;
    }

    /// <summary>
    /// Sets the packet type and the value in one step.
    /// </summary>
    public Coop_Model_Sp(int value)
    {
        packet_type = PACKET_TYPE.SP;
        this.SP = value;
    }
}
