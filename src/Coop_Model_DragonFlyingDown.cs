/*
 * Signals a dragon flying down with a packet that carries nothing except its DRAGON_FLYING_DOWN
 * type, and the Converter creates a fresh object of the other kind in each direction.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(DragonFlyingDownOperation), typeof(Converter))]
public class Coop_Model_DragonFlyingDown : Coop_Model_OperationPacket
{
  public Coop_Model_DragonFlyingDown()
    : base()
  {
    packet_type = PACKET_TYPE.DRAGON_FLYING_DOWN;
  }

  public class Converter : IOperationPacketConverter
  {
    /// <summary>
    /// The argument is neither cast nor read, so any packet yields a new operation.
    /// </summary>
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      var operation = new DragonFlyingDownOperation();
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var packet = new Coop_Model_DragonFlyingDown();
      return packet;
    }
  }
}
