/*
 * Moves a character state between CharacterStateOperation and a packet that stores it as a plain
 * int in st; the Converter casts to and from Logic_Character_State.STATE at each boundary.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(CharacterStateOperation), typeof(Converter))]
public class Coop_Model_CharacterState : Coop_Model_OperationPacket
{
  public int st;
  public Coop_Model_CharacterState()
    : base()
  {
    packet_type = PACKET_TYPE.CHARACTER_STATE;
  }
  public int State
  {
    get
    {
      return st;
    }
    set
    {
      st = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      var statePacket = (Coop_Model_CharacterState)packet;
      var operation = new CharacterStateOperation();
      // The enum cast does not validate, so an int that matches no STATE member still converts and
      // passes through unchanged.
      operation.State = (Logic_Character_State.STATE)statePacket.State;
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var stateOperation = (CharacterStateOperation)operation;
      var packet = new Coop_Model_CharacterState();
      packet.State = (int)stateOperation.State;
      return packet;
    }
  }
}
