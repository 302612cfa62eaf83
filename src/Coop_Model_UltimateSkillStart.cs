/*
 * Marks the start of an ultimate skill; only the CoopManager constructor sets c, to
 * ULTIMATE_START.
 */
using UnityEngine;

public class Coop_Model_UltimateSkillStart : Coop_Model_Base
{
  public Coop_Model_UltimateSkillStart()
    : base()
  {

  }

  public Coop_Model_UltimateSkillStart(CoopManager manager)
    : base()
  {
    c = (int)COOP_ACTION_TYPE.ULTIMATE_START;

  }
}
