/*
 * Sends a frog bubble attack as a single random seed. The Converter copies RandomSeed between
 * FrogBubbleAttackOperation and this packet, whose constructor stamps FROG_BUBBLE_ATTACK.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(FrogBubbleAttackOperation), typeof(Converter))]
public class Coop_Model_FrogBubbleAttack : Coop_Model_OperationPacket
{
  /// <summary>
  /// rs is the only data this packet holds.
  /// </summary>
  public int rs;

  public Coop_Model_FrogBubbleAttack()
    : base()
  {
    packet_type = PACKET_TYPE.FROG_BUBBLE_ATTACK;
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
      // A packet of another type makes this cast throw InvalidCastException.
      var bubblePacket = (Coop_Model_FrogBubbleAttack)packet;
      var operation = new FrogBubbleAttackOperation();
      operation.RandomSeed = bubblePacket.RandomSeed;
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var bubbleOperation = (FrogBubbleAttackOperation)operation;
      var packet = new Coop_Model_FrogBubbleAttack();
      packet.RandomSeed = bubbleOperation.RandomSeed;
      return packet;
    }
  }
}
