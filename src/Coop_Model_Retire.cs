/*
 * Retire packet addressed to the coop manager and stamped with the current turn number.
 */
using UnityEngine;

public class Coop_Model_Retire : Coop_Model_Base
{
  public Coop_Model_Retire()
  {
    c = (int)PACKET_TYPE.RETIRE;
    id = 1000;
    turn_no = Singleton<BattleManager>.I.TurnNo;
  }
}
