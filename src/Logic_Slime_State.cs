/*
 * Builds the slime's state machine from five states: the slime's own charge and attack states plus
 * the shared wait, damage and die states. The machine starts in WAIT.
 */
using UnityEngine;

/// <summary>
/// スライムステート
/// </summary>
public class Logic_Slime_State : Logic_Character_State
{
	/// <summary>
	/// The cast throws InvalidCastException if the base owner is not a Slime.
	/// </summary>
	public Slime Owner { get { return (Slime)base.Owner; } }
	
	/// <summary>
	/// ステートのセットアップ
	/// </summary>
	public override void Init(CharacterParameter chara)
	{
		// Assigning a new manager discards any states that were registered on an earlier one.
		m_StateManager = new StateManager<Logic_Character_State.STATE,CharacterBase>();
		// 待機
		m_StateManager.AddState(Logic_Character_State.STATE.WAIT, typeof(State_Character_Wait), Owner);
		// チャージ
		m_StateManager.AddState(Logic_Character_State.STATE.CHARGE, typeof(SlimeChargeState), Owner);
		// 攻撃
		m_StateManager.AddState(Logic_Character_State.STATE.ATTACK, typeof(SlimeAttackState), Owner);
		// ダメージ
		m_StateManager.AddState(Logic_Character_State.STATE.DAMAGE, typeof(CharacterDamageState), Owner);
		// 死亡
		m_StateManager.AddState(Logic_Character_State.STATE.DIE, typeof(State_Character_Die), Owner);
		
		m_StateManager.Change(Logic_Character_State.STATE.WAIT);
	}
}
