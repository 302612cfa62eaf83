/*
 * Carries the target of a mini dragon charge attack as a character id, and the constructor stamps
 * MINI_DRAGON_CHARGE_ATTACK. ToPacket reads AttackTarget.Id, and ToOperation resolves the id back
 * through StageObjectManager.I.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(MiniDragonChargeAttackOperation), typeof(Converter))]
public class Coop_Model_MiniDragonChargeAttack : Coop_Model_OperationPacket
{
  public int ati;

  public Coop_Model_MiniDragonChargeAttack()
    : base()
  {
    packet_type = PACKET_TYPE.MINI_DRAGON_CHARGE_ATTACK;
  }

  public int AttackTargetId
  {
    get
    {
      return ati;
    }
    set
    {
      ati = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      var attackPacket = (Coop_Model_MiniDragonChargeAttack)packet;
      var operation = new MiniDragonChargeAttackOperation();
      // GetCharacter decides what a stale or unknown id resolves to; nothing here checks it.
      operation.AttackTarget = StageObjectManager.I.GetCharacter(attackPacket.AttackTargetId);

      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var attackOperation = (MiniDragonChargeAttackOperation)operation;
      var packet = new Coop_Model_MiniDragonChargeAttack();
      // AttackTarget must be non-null.
      packet.AttackTargetId = attackOperation.AttackTarget.Id;
      return packet;
    }
  }
}
