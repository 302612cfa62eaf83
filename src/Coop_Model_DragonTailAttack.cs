/*
 * Carries the targets of a dragon tail attack as an array of character ids, keeping their order.
 * ToPacket maps each target to its Id, and ToOperation maps each id back through
 * StageObjectManager.I.GetCharacter.
 */
using System;
using System.Linq;
using UnityEngine;

[OperationPacket(typeof(DragonTailAttackOperation), typeof(Converter))]
public class Coop_Model_DragonTailAttack : Coop_Model_OperationPacket
{
  public int[] ts;

  public Coop_Model_DragonTailAttack()
    : base()
  {
    packet_type = PACKET_TYPE.DRAGON_TAIL_ATTACK;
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
      var tailAttackPacket = (Coop_Model_DragonTailAttack)packet;
      var operation = new DragonTailAttackOperation();
      // Targets must be non-null, because LINQ throws on a null source. Example: ids {3, 7} become
      // {GetCharacter(3), GetCharacter(7)}, and an empty array gives no targets.
      operation.Targets = (from id in tailAttackPacket.Targets select StageObjectManager.I.GetCharacter(id)).ToArray();
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var tailAttackOperation = (DragonTailAttackOperation)operation;
      var packet = new Coop_Model_DragonTailAttack();
      packet.Targets = (from target in tailAttackOperation.Targets select target.Id).ToArray();
      if (packet.Targets.Count() == 0)
        packet.Targets = new int[0];

      return packet;
    }
  }
}
