/*
 * Marks the end of an ultimate skill; only the CoopManager constructor sets c, to ULTIMATE_END.
 */
using UnityEngine;

public class Coop_Model_UltimateSkillEnd : Coop_Model_Base
{
  public Coop_Model_UltimateSkillEnd()
    : base()
  {

  }

  public Coop_Model_UltimateSkillEnd(CoopManager manager) : base()
  {
    c = (int)COOP_ACTION_TYPE.ULTIMATE_END;
  }
}
