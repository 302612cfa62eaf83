/*
 * Packet model adding one integer ack value to the base fields.
 */
using UnityEngine;

public class Coop_Model_ACK : Coop_Model_Base
{
  public int ack;
}
