/*
 * Reports damage from a gimmick as the attacking character's id plus an int amount. The Converter
 * resolves the id through StageObjectManager.I when it rebuilds a GimmickDamageOperation, and
 * reads attacker.Id when it builds the packet.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(GimmickDamageOperation), typeof(Converter))]
public class Coop_Model_GimmickDamage : Coop_Model_OperationPacket
{
  public int ai;
  public int dm;

  public Coop_Model_GimmickDamage()
    : base()
  {
    packet_type = PACKET_TYPE.GIMMICK_DAMAGE;
  }

  public int attaker_id
  {
    get
    {
      return ai;
    }
    set
    {
      ai = value;
    }
  }
  public int damage
  {
    get
    {
      return dm;
    }
    set
    {
      dm = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      var gimmickDamagePacket = (Coop_Model_GimmickDamage)packet;
      var damageOperation = new GimmickDamageOperation();
      // attaker_id is exposed under that spelling and backed by ai; the lookup turns it into a
      // character object.
      damageOperation.attacker = StageObjectManager.I.GetCharacter(gimmickDamagePacket.attaker_id);
      damageOperation.damage = gimmickDamagePacket.damage;
      return damageOperation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var damageOperation = (GimmickDamageOperation)operation;
      var packet = new Coop_Model_GimmickDamage();
      // attacker must be non-null, and damage is copied without any range check.
      packet.attaker_id = damageOperation.attacker.Id;
      packet.damage = damageOperation.damage;
      return packet;
    }
  }
}
