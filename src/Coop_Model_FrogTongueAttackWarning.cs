/*
 * Carries the warning before a frog tongue attack as a single float rotation. The Converter copies
 * it unchanged between FrogTongueAttackWarningOperation and this packet, whose constructor stamps
 * FROG_TONGUE_ATTACK_WARNING.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(FrogTongueAttackWarningOperation), typeof(Converter))]
public class Coop_Model_FrogTongueAttackWarning : Coop_Model_OperationPacket
{
  /// <summary>
  /// rot is copied as is in both directions; its unit and range are whatever the operation uses,
  /// because no conversion happens here.
  /// </summary>
  public float rot;

  public Coop_Model_FrogTongueAttackWarning()
    : base()
  {
    packet_type = PACKET_TYPE.FROG_TONGUE_ATTACK_WARNING;
  }

  public float Rotation
  {
    get
    {
      return rot;
    }
    set
    {
      rot = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      var tonguePacket = (Coop_Model_FrogTongueAttackWarning)packet;
      var operation = new FrogTongueAttackWarningOperation();
      operation.Rotation = tonguePacket.Rotation;
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var tongueOperation = (FrogTongueAttackWarningOperation)operation;
      var packet = new Coop_Model_FrogTongueAttackWarning();
      packet.Rotation = tongueOperation.Rotation;
      return packet;
    }
  }
}
