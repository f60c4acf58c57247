/*
 * Holds received packets in a list that other code reads through packets, and defers their
 * removal. Consumers call AddDeleteQueue, and the queued entries are taken out of the list in the
 * next Update through EraseUsedPacket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クライアントがパケットを受け取るためのMonoBehaviour
/// </summary>
[Serializable]
public class PacketReceiver : MonoBehaviour
{


    /// <summary>
    /// 受信パケットのリスト
    /// </summary>
    [SerializeField]
    private List<Coop_Model_Base> m_packets = new List<Coop_Model_Base>();


    [SerializeField]
    public Queue<Coop_Model_Base> m_reserved_delete = new Queue<Coop_Model_Base>();


    /// <summary>
    /// 新しいパケットを追加する
    /// </summary>
    /// <param name="packet"></param>
    public void Set(Coop_Model_Base packet)
    {
        packets.Add(packet);
    }


    /// <summary>
    /// 次の削除リストに追加
    /// </summary>
    /// <param name="model"></param>
    public void AddDeleteQueue(Coop_Model_Base model)
    {
        m_reserved_delete.Enqueue(model);
    }


    /// <summary>
    /// Updateで毎フレーム使用したパケットを削除する。
    /// </summary>
    private void Update()
    {
        EraseUsedPacket();
    }


    /// <summary>
    /// 使用したパケットを削除する
    /// </summary>
    public void EraseUsedPacket()
    {
        foreach (var model in m_reserved_delete)
        {
	        // Remove takes out only the first matching entry; a queued model that is no longer in
	        // the list is skipped without error.
	        m_packets.Remove(model);
        }
        m_reserved_delete.Clear();

    }


    /// <summary>
    /// すべてのパケットを削除する
    /// </summary>
    public void EraseAllPackets()
    {
        m_packets.Clear();
        // Clearing the delete queue too keeps stale entries from being removed on a later frame.
        m_reserved_delete.Clear();
    }


    /// <summary>
    /// パケットリストのアクセッサ
    /// </summary>
    public List<Coop_Model_Base> packets
    {
        get { return m_packets; }
    }


}
