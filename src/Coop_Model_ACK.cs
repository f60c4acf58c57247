using UnityEngine;

/// <summary>
/// Coop_Model_ACK クラス.
/// </summary>
public class Coop_Model_ACK : Coop_Model_Base
{
    /// <summary>
    /// ACK用番号.
    /// </summary>
    public int ack = 0;

    /// <summary>
    /// ACKのポジティブ/ネガティブ.
    /// </summary>
    public bool positive = false;
}
