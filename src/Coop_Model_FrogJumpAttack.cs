/*
 * Carries the target of a frog jump attack as a character id. The Converter takes the id from
 * Target.Id when sending and turns it back into a character through StageObjectManager.I when
 * receiving.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(FrogJumpAttackOperation), typeof(Converter))]
public class Coop_Model_FrogJumpAttack : Coop_Model_OperationPacket
{
  public int ti;

  public Coop_Model_FrogJumpAttack()
    : base()
  {
    packet_type = PACKET_TYPE.FROG_JUMP_ATTACK;
  }

  public int TargetId
  {
    get
    {
      return ti;
    }
    set
    {
      ti = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      Coop_Model_FrogJumpAttack attackPacket = (Coop_Model_FrogJumpAttack)packet;
      var operation = new FrogJumpAttackOperation();
      operation.Target = StageObjectManager.I.GetCharacter(attackPacket.TargetId);
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var attackOperation = (FrogJumpAttackOperation)operation;
      var packet = new Coop_Model_FrogJumpAttack();
      // Target must be non-null when the packet is built, since its Id is read directly.
      packet.TargetId = attackOperation.Target.Id;
      return packet;
    }
  }
}
