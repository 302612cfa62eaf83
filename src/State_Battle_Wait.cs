/*
 * Entering starts a coroutine that waits one frame, then changes the battle state to ENEMY_SETUP.
 */
using System.Collections;

/// <summary>
/// 待機ステート。プレイヤーの生成が済んだ後、次のフレームで敵の生成へ進む。
/// </summary>
public class State_Battle_Wait : State_Battle_Base
{
	public override void OnEnter()
	{
		base.StartCoroutine(MoveOn());
	}

	IEnumerator MoveOn()
	{
		yield return null;
		Owner.ChangeState(BATTLE_STATE.ENEMY_SETUP);
	}
}
