/*
 * Carries the point a golem charges toward as one Vector3, copied unchanged between
 * GolemChargeMoveOperation and this packet; the constructor stamps GOLEM_CHARGE_MOVE.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(GolemChargeMoveOperation), typeof(Converter))]
public class Coop_Model_GolemChargeMove : Coop_Model_OperationPacket
{
  /// <summary>
  /// Vector3 is a struct, so the value itself is stored and sent, not a reference.
  /// </summary>
  public UnityEngine.Vector3 tp;

  public Coop_Model_GolemChargeMove()
    : base()
  {
    packet_type = PACKET_TYPE.GOLEM_CHARGE_MOVE;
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
      // A packet of another type makes the cast throw.
      var movePacket = (Coop_Model_GolemChargeMove)packet;
      var operation = new GolemChargeMoveOperation();
      operation.TargetPoint = movePacket.TargetPoint;

      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var moveOperation = (GolemChargeMoveOperation)operation;
      var packet = new Coop_Model_GolemChargeMove();
      packet.TargetPoint = moveOperation.TargetPoint;

      return packet;
    }
  }
}
