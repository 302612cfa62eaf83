/*
 * Init packet model, preset with the INIT type and addressed to destination 1000.
 */
using UnityEngine;

public class Coop_Model_Init : Coop_Model_Base
{
  public Coop_Model_Init()
  {
    c = (int)PACKET_TYPE.INIT;
    id = 1000;
  }
}
