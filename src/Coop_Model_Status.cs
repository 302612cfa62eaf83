/*
 * Status sync packet addressed to the coop manager and stamped with the current turn. It carries
 * host and guest coop points, plus one entry per object with id, position, rotation, hp, combo and
 * a free-form string.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Coop_Model_Status : Coop_Model_SyncPoint
{
  public Coop_Model_Status()
  {
    packet_type = PACKET_TYPE.SYNC_STATUS;
    id = 1000;
    turn_no = Singleton<BattleManager>.I.TurnNo;
  }

  public List<Status> sl = new List<Status>();
  public List<Status> status_list { get { return sl; } set { sl = value; } }

  public float hcp;
  public float host_coop_points { get { return hcp; } set { hcp = value; } }

  public float gcp;
  public float guest_coop_points { get { return gcp; } set { gcp = value; } }

  /// <summary>
  /// Each entry's data sits in its single-letter public fields; the properties only rename them.
  /// </summary>
  [System.Serializable]
  public class Status
  {
    public int i;
    public int id { get { return i; } set { i = value; } }

    public Vector3 p;
    public Vector3 position { get { return p; } set { p = value; } }

    public Quaternion r;
    public Quaternion rotation { get { return r; } set { r = value; } }

    public int h;
    public int hp { get { return h; } set { h = value; } }
    
    public int c;
    public int combo { get { return c; } set { c = value; } }

    public string o;
    public string other { get { return o; } set { o = value; } }
  }
}
