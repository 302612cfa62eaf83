/// <summary>
/// 中断ステート
/// </summary>
public class State_Battle_Suspend : State_Battle_Base
{
}
