/*
 * Holds received packets until the states have handled them. Set appends a packet and raises
 * OnReceivePacket; the states scan packets each frame and pass handled ones to AddDeleteQueue, and
 * Update removes them later, because removing from the list inside the states' foreach would
 * throw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class PacketReceiver : MonoBehaviour {
    [SerializeField]
    private List<Coop_Model_Base> m_packets = new List<Coop_Model_Base>();
	
	public List<Coop_Model_Base> packets
	{
		get{ return m_packets; }
	}

    [SerializeField]
    public Queue<Coop_Model_Base> m_reserved_delete = new Queue<Coop_Model_Base>();

    /// <summary>
    /// The empty default handler lets Set raise the event without a null check.
    /// </summary>
    public event Action<Coop_Model_Base> OnReceivePacket = (x) => {};

    public void Set(Coop_Model_Base packet)
    {
        packets.Add(packet);
        OnReceivePacket(packet);
    }

    public void AddDeleteQueue(Coop_Model_Base model)
    {
        m_reserved_delete.Enqueue(model);
    }

    void Update()
    {
        EraseUsedPacket();
    }

    void EraseUsedPacket()
    {
        foreach (var item in m_reserved_delete)
        {
            m_packets.Remove(item);
        }
        m_reserved_delete.Clear();
    }

    public void EraseAllPackets()
    {
        m_packets.Clear();
        m_reserved_delete.Clear();
    }
}
