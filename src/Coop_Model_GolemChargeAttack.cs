/*
 * Carries the target of a golem charge attack as a character id, and the constructor stamps
 * GOLEM_CHARGE_ATTACK. The Converter reads AttackTarget.Id when sending and resolves the id back
 * through StageObjectManager.I when receiving.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(GolemChargeAttackOperation), typeof(Converter))]
public class Coop_Model_GolemChargeAttack : Coop_Model_OperationPacket
{
  public int at;

  public Coop_Model_GolemChargeAttack()
    : base()
  {
    packet_type = PACKET_TYPE.GOLEM_CHARGE_ATTACK;
  }

  public int AttackTargetId
  {
    get
    {
      return at;
    }
    set
    {
      at = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      var attackPacket = (Coop_Model_GolemChargeAttack)packet;
      var operation = new GolemChargeAttackOperation();
      operation.AttackTarget = StageObjectManager.I.GetCharacter(attackPacket.AttackTargetId);
      
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var attackOperation = (GolemChargeAttackOperation)operation;
      var packet = new Coop_Model_GolemChargeAttack();
      // AttackTarget must be non-null here, because its Id is read without a check.
      packet.AttackTargetId = attackOperation.AttackTarget.Id;
      return packet;
    }
  }
}
