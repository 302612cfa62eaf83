/*
 * Carries the targets of a mini dragon tail attack as character ids, in the same order. Each
 * target is mapped to its Id when sending, and each id is mapped back through
 * StageObjectManager.I.GetCharacter when receiving.
 */
using System;
using System.Linq;
using UnityEngine;

[OperationPacket(typeof(MiniDragonTailAttackOperation), typeof(Converter))]
public class Coop_Model_MiniDragonTailAttack : Coop_Model_OperationPacket
{
  public int[] ts;

  public Coop_Model_MiniDragonTailAttack()
    : base()
  {
    packet_type = PACKET_TYPE.MINI_DRAGON_TAIL_ATTACK;
  }

  public int[] Targets
  {
    get
    {
      return ts;
    }
    set
    {
      ts = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      var tailAttackPacket = (Coop_Model_MiniDragonTailAttack)packet;
      var operation = new MiniDragonTailAttackOperation();
      // A null Targets array makes LINQ throw, and an empty one yields an empty target array.
      operation.Targets = (from id in tailAttackPacket.Targets select StageObjectManager.I.GetCharacter(id)).ToArray();
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var tailAttackOperation = (MiniDragonTailAttackOperation)operation;
      var packet = new Coop_Model_MiniDragonTailAttack();
      // Every target must be non-null, since Id is read for each one.
      packet.Targets = (from target in tailAttackOperation.Targets select target.Id).ToArray();
      return packet;
    }
  }
}
