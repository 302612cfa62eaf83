/*
 * Carries the stone positions for a golem smash wait as a Vector3 array. The Converter passes the
 * array between GolemSmashWaitOperation and this packet, and the constructor stamps
 * GOLEM_SMASH_WAIT.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(GolemSmashWaitOperation), typeof(Converter))]
public class Coop_Model_GolemSmashWait : Coop_Model_OperationPacket
{
  /// <summary>
  /// The setter keeps the array reference it is given, so later changes to that array show through
  /// the packet. Null and empty arrays are not checked.
  /// </summary>
  public UnityEngine.Vector3[] sps;

  public Coop_Model_GolemSmashWait()
    : base()
  {
    packet_type = PACKET_TYPE.GOLEM_SMASH_WAIT;
  }

  public UnityEngine.Vector3[] StonePositions
  {
    get
    {
      return sps;
    }
    set
    {
      sps = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      var waitPacket = (Coop_Model_GolemSmashWait)packet;
      var operation = new GolemSmashWaitOperation();
      operation.StonePositions = waitPacket.StonePositions;
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var waitOperation = (GolemSmashWaitOperation)operation;
      var packet = new Coop_Model_GolemSmashWait();
      packet.StonePositions = waitOperation.StonePositions;
      return packet;
    }
  }
}
