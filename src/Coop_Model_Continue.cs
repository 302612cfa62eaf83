/// <summary>
/// Sync-point packet addressed to the coop manager and stamped with the current turn, saying
/// whether play continues.
/// </summary>
public class Coop_Model_Continue : Coop_Model_SyncPoint
{

  public bool ic;

  public Coop_Model_Continue()
  {
    c = (int)PACKET_TYPE.CONTINUE;
    id = 1000;
    turn_no = Singleton<BattleManager>.I.TurnNo;
  }

  /// <summary>
  /// trueなら続ける, falseなら終わる
  /// </summary>
  public bool isContinued { get { return ic; } set { ic = value; } }
}
