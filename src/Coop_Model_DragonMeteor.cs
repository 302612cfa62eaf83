/*
 * Carries a dragon meteor attack as a random seed and an array of meteor positions. The Converter
 * moves both values between DragonMeteorOperation, where the array is named MeteorPositions, and
 * this packet, whose constructor stamps DRAGON_METEOR.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(DragonMeteorOperation), typeof(Converter))]
public class Coop_Model_DragonMeteor : Coop_Model_OperationPacket
{
  public int rs;
  /// <summary>
  /// The setter stores the array reference it receives. Nothing here copies the positions or checks
  /// them for null or empty.
  /// </summary>
  public UnityEngine.Vector3[] ps;

  public Coop_Model_DragonMeteor()
    : base()
  {
    packet_type = PACKET_TYPE.DRAGON_METEOR;
  }

  public int RandomSeed
  {
    get
    {
      return rs;
    }
    set
    {
      rs = value;
    }
  }
  public UnityEngine.Vector3[] Positions
  {
    get
    {
      return ps;
    }
    set
    {
      ps = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      Coop_Model_DragonMeteor meteorPacket = (Coop_Model_DragonMeteor)packet;
      var operation = new DragonMeteorOperation();
      operation.RandomSeed = meteorPacket.RandomSeed;
      operation.MeteorPositions = meteorPacket.Positions;

      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var meteorOperation = (DragonMeteorOperation)operation;
      var packet = new Coop_Model_DragonMeteor();
      packet.RandomSeed = meteorOperation.RandomSeed;
      packet.Positions = meteorOperation.MeteorPositions;

      return packet;
    }
  }
}
