/*
 * Reports a gimmick kill by the attacking character's id alone. It converts between
 * GimmickKillOperation and this packet and resolves the id through StageObjectManager.I on
 * receipt.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(GimmickKillOperation), typeof(Converter))]
public class Coop_Model_GimmickKill : Coop_Model_OperationPacket
{
  public int ai;

  public Coop_Model_GimmickKill()
    : base()
  {
    packet_type = PACKET_TYPE.GIMMICK_KILL;
  }

  public int attacker_id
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

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      // Here killOperation holds the incoming packet, and damageOperation holds the new
      // GimmickKillOperation.
      var killOperation = (Coop_Model_GimmickKill)packet;
      var damageOperation = new GimmickKillOperation();
      damageOperation.attacker = StageObjectManager.I.GetCharacter(killOperation.attacker_id);
      return damageOperation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var killOperation = (GimmickKillOperation)operation;
      var packet = new Coop_Model_GimmickKill();
      // attacker must be set, since only its Id is sent.
      packet.attacker_id = killOperation.attacker.Id;
      return packet;
    }
  }
}
