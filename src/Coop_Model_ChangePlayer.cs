/// <summary>
/// Sync-point packet holding the id of the player swapped out and the id of the player swapped in.
/// </summary>
public class Coop_Model_ChangePlayer : Coop_Model_SyncPoint
{
  /// <summary>
  /// 交代前のplayerのID
  /// </summary>
  public int fpi;
  public int fromPlayerId { get { return fpi; } set { fpi = value; } }

  /// <summary>
  /// 交代後のplayerのID
  /// </summary>
  public int tpi;
  public int toPlayerId { get { return tpi; } set { tpi = value; } }
}
