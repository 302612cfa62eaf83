/*
 * Marks the end of a turn with a packet that carries no payload, converting to and from
 * FinishTurnOperation.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(FinishTurnOperation), typeof(Converter))]
public class Coop_Model_FinishTurn : Coop_Model_OperationPacket {

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      return new FinishTurnOperation();
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      // The class declares no constructor that sets packet_type, so this initializer is where
      // FINISH_TURN gets stamped.
      return new Coop_Model_FinishTurn() { packet_type = PACKET_TYPE.FINISH_TURN };
    }
  }
}
