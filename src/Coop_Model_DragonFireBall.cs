/*
 * Sends a dragon fire ball event as a random seed alone. The Converter copies RandomSeed between
 * DragonFireBallOperation and this packet, and the constructor stamps DRAGON_FIRE_BALL as the
 * packet type.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(DragonFireBallOperation), typeof(Converter))]
public class Coop_Model_DragonFireBall : Coop_Model_OperationPacket
{
  /// <summary>
  /// The seed is the only payload; no other fire ball state crosses the wire.
  /// </summary>
  public int rs;

  public Coop_Model_DragonFireBall()
    : base()
  {
    packet_type = PACKET_TYPE.DRAGON_FIRE_BALL;
  }

  public int RandomSeed
  {
    get
    {
      return rs;
    }
    set
    {
      rs = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      var fireBallPacket = (Coop_Model_DragonFireBall)packet;
      var operation = new DragonFireBallOperation();
      operation.RandomSeed = fireBallPacket.RandomSeed;
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var fireBallOperation = (DragonFireBallOperation)operation;
      var packet = new Coop_Model_DragonFireBall();
      packet.RandomSeed = fireBallOperation.RandomSeed;
      return packet;
    }
  }
}
