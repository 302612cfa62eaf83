/*
 * Carries a bull skill attack's target point over the network. The nested Converter copies one
 * Vector3 between a BullSkillAttackOperation and this packet in either direction, and the
 * constructor stamps the BULL_SKILL_ATTACK packet type.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(BullSkillAttackOperation), typeof(Converter))]
public class Coop_Model_BullSkillAttack : Coop_Model_OperationPacket
{
  public UnityEngine.Vector3 tp;

  public Coop_Model_BullSkillAttack()
    : base()
  {
    packet_type = PACKET_TYPE.BULL_SKILL_ATTACK;
  }

  public UnityEngine.Vector3 TargetPoint
  {
    get
    {
      return tp;
    }
    set
    {
      tp = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      // The cast throws InvalidCastException if a packet of another type is passed in.
      var bullPacket = (Coop_Model_BullSkillAttack)packet;
      var operation = new BullSkillAttackOperation();
      operation.TargetPoint = bullPacket.TargetPoint;
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var bullOperation = (BullSkillAttackOperation)operation;
      var packet = new Coop_Model_BullSkillAttack();
      packet.TargetPoint = bullOperation.TargetPoint;
      return packet;
    }
  }

}
