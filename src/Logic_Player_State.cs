/*
 * Player state machine. It registers the shared character states alongside the player-only ones:
 * sling skills, cut-in, damage, death and one attack state per weapon type. After registration it
 * sets an ally rebound bonus on each weapon attack state and starts in WAIT. Being eaten by a
 * monster also counts as stationary.
 */
using UnityEngine;

/// <summary>
/// プレイヤーの状態遷移。
/// 引き戻しが入る。
/// </summary>
public class Logic_Player_State : Logic_Character_State
{
    public override bool IsStationary
    {
        get
        {
            // Adds the eaten state to the base stationary conditions.
            return base.IsStationary || Current == STATE.EATEN_BY_MONSTER;
        }
    }

    public override void Init(CharacterParameter chara)
    {
        // Each Init builds a new manager, replacing any previous one and its states.
        m_StateManager = new StateManager<STATE, CharacterBase>();

        m_StateManager.AddState(STATE.WAIT, typeof(State_Character_Wait), Owner);
        m_StateManager.AddState(STATE.ATTACK_HOLD, typeof(AttackRubberPullingState), Owner);
        m_StateManager.AddState(STATE.SLING_HOLD, typeof(SoloSlingSkillState), Owner);
        m_StateManager.AddState(STATE.SLING_SKILL_END, typeof(SlingSkillEndState), Owner);
        m_StateManager.AddState(STATE.ALL_SLING_SKILL, typeof(AllSlingSkillState), Owner);
        m_StateManager.AddState(STATE.ALL_SLING_SKILL_END, typeof(AllSlingSkillEndState), Owner);
        m_StateManager.AddState(STATE.DAMAGE, typeof(State_Player_Damage), Owner);
        m_StateManager.AddState(STATE.DIE, typeof(State_Player_Die), Owner);
        m_StateManager.AddState(STATE.EATEN_BY_MONSTER, typeof(State_Character_EatenByMonster), Owner);
        m_StateManager.AddState(STATE.PLAYER_CUT_IN, typeof(State_Player_CutIn), Owner);

        m_StateManager.AddState(STATE.PLAYER_ATTACK_BLADE, typeof(BladeAttackState), Owner);
        m_StateManager.AddState(STATE.PLAYER_ATTACK_GLOVE, typeof(GloveAttackState), Owner);
        m_StateManager.AddState(STATE.PLAYER_ATTACK_HAMMER, typeof(HammerAttackState), Owner);
        m_StateManager.AddState(STATE.PLAYER_ATTACK_LANCE, typeof(LanceAttackState), Owner);
		m_StateManager.AddState(STATE.PLAYER_ATTACK_ROD, typeof(RodAttackState), Owner);

        // Every WeaponAttackState component on this object at this point gets a rebound bonus of
        // 2.0.
        var attack_states = GetComponents<WeaponAttackState>();

        foreach (var attack_state in attack_states)
        {
            attack_state.AllyReboundBonus = 2.0f;
        }

        // The initial change comes after all registrations, so WAIT is already known to the
        // manager.
        m_StateManager.Change(STATE.WAIT);
    }
}
