// バトルの拡張用
public class State_Battle_Base : State<BattleManager>
{
	
  /// <summary>
  /// Empty by default, so a derived battle state overrides it only when it has progress work.
  /// </summary>
  public virtual void Progress(){
  }
}
