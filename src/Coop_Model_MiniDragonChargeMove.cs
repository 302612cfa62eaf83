/*
 * Carries the point a mini dragon charges toward as one Vector3. The Converter copies it unchanged
 * between MiniDragonChargeMoveOperation and this packet, whose constructor stamps
 * MINI_DRAGON_CHARGE_MOVE.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(MiniDragonChargeMoveOperation), typeof(Converter))]
public class Coop_Model_MiniDragonChargeMove : Coop_Model_OperationPacket
{
  /// <summary>
  /// Stored by value as a struct, with no clamping or validation on either path.
  /// </summary>
  public UnityEngine.Vector3 tp;

  public Coop_Model_MiniDragonChargeMove()
    : base()
  {
    packet_type = PACKET_TYPE.MINI_DRAGON_CHARGE_MOVE;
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
      // Passing a packet of another type makes this cast throw.
      var movePacket = (Coop_Model_MiniDragonChargeMove)packet;
      var operation = new MiniDragonChargeMoveOperation();
      operation.TargetPoint = movePacket.TargetPoint;

      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var moveOperation = (MiniDragonChargeMoveOperation)operation;
      var packet = new Coop_Model_MiniDragonChargeMove();
      packet.TargetPoint = moveOperation.TargetPoint;

      return packet;
    }
  }
}
