/*
 * Battle-change packet carrying the active player id, a judge value stored as an int, and
 * per-character speed, priority and immobility entries. Every property only wraps a short public
 * field.
 */
using System.Collections.Generic;

public class Coop_Model_BattleChange : Coop_Model_SyncPoint
{
  public int apid;
  public List<Status> sl = new List<Status>();
  public int jd;

  public Coop_Model_BattleChange() { }

  /// <summary>
  /// Addresses the coop manager (1000) and stores JUDGE as its int; turn_no keeps the base default
  /// of -1.
  /// </summary>
  public Coop_Model_BattleChange(int _activePlayerId, JUDGE judge)
  {
    packet_type = PACKET_TYPE.BATTLE_CHANGE;
    id = 1000;
    activePlayerId = _activePlayerId;
    this.judge = (int)judge;
  }

  public List<Status> Statuses { get { return sl; } set { sl = value; } }

  public int activePlayerId { get { return apid; } set { apid = value; } }

  public int judge { get { return jd; } set { jd = value; } }


  [System.Serializable]
  public class Status
  {
    public int i;
    public int Id { get { return i; } set { i = value; } }
    public int sp;
    public int Speed { get { return sp; } set { sp = value; } }
    public int pr;
    public int Priority { get { return pr; } set { pr = value; } }
    public bool im;
    public bool Immobile { get { return im; } set { im = value; } }
  }
}
