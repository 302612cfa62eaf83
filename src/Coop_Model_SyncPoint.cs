/*
 * Holds a sync number and a float time on a Coop_Model_Base; no operation converter or packet type
 * is set here.
 */
using UnityEngine;

public class Coop_Model_SyncPoint : Coop_Model_Base
{
  public int sn;
  public float tt;

  public int sync_no
  {
    get
    {
      return sn;
    }

    set
    {
      sn = value;
    }
  }

  public float time
  {
    get
    {
      return tt;
    }
    set
    {
      tt = value;
    }
  }
}
