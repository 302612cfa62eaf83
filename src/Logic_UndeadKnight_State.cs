/*
 * Builds the undead knight's state machine. Wait and damage use the shared states and die uses the
 * knight's own state. Charge, attack and resurrect are registered under knight-specific keys
 * rather than the generic CHARGE and ATTACK, and the machine starts in WAIT. The Debug alias
 * resolves the name clash between UnityEngine.Debug and System.Diagnostics.Debug.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// UndeadKnightステート
/// </summary>
public class Logic_UndeadKnight_State : Logic_Character_State
{
    /// <summary>
    /// ステートのセットアップ
    /// </summary>
    public override void Init(CharacterParameter chara)
    {
        // A new manager replaces any earlier one along with its states.
        m_StateManager = new StateManager<Logic_Character_State.STATE, CharacterBase>();
        
        // 待機
        m_StateManager.AddState(Logic_Character_State.STATE.WAIT, typeof(State_Character_Wait), Owner);

        // ダメージ
        m_StateManager.AddState(Logic_Character_State.STATE.DAMAGE, typeof(CharacterDamageState), Owner);

        // 死亡
        m_StateManager.AddState(Logic_Character_State.STATE.DIE, typeof(UndeadKnightDieState), Owner);

        // チャージ
        m_StateManager.AddState(Logic_Character_State.STATE.UNDEAD_KNIGHT_CHARGE, typeof(UndeadKnightChargeState), Owner);
        
        // 攻撃
        m_StateManager.AddState(Logic_Character_State.STATE.UNDEAD_KNIGHT_ATTACK, typeof(UndeadKnightAttackState), Owner);

        // 復活
        m_StateManager.AddState(Logic_Character_State.STATE.UNDEAD_KNIGHT_RESURRECT, typeof(UndeadKnightResurrectState), Owner);

        m_StateManager.Change(Logic_Character_State.STATE.WAIT);
    }
}
