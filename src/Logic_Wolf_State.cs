/*
 * Builds a wolf's state machine with wait, skill-attack and skill-wait states, all bound to Owner.
 * It sets skill attack as ResumeState and starts in wait.
 */
using UnityEngine;

public class Logic_Wolf_State : Logic_Character_State {

    public override void Init(CharacterParameter chara)
    {
        // A fresh manager is created on each Init, so any states added earlier are discarded.
        m_StateManager = new StateManager<Logic_Character_State.STATE, CharacterBase>();

        // Add
        m_StateManager.AddState(Logic_Character_State.STATE.WAIT            , typeof(State_Character_Wait)      , Owner);
        m_StateManager.AddState(Logic_Character_State.STATE.SKILL_ATTACK    , typeof(State_Wolf_SkillAttack)    , Owner);
        m_StateManager.AddState(Logic_Character_State.STATE.SKILL_WAIT      , typeof(State_Wolf_SkillWait)      , Owner);

        ResumeState = Logic_Character_State.STATE.SKILL_ATTACK;

        // 待機状態に変更
        m_StateManager.Change(Logic_Character_State.STATE.WAIT);
    }
}
