/*
 * Registers the class for each state the frog can enter against its STATE key, then starts in
 * WAIT. This ties the STATE values used by FrogAI and the operations to the frog classes. Any
 * state the frog changes to must be registered here, including DAMAGE, WAIT and DIE, which use
 * shared character classes.
 */
using UnityEngine;

public class Logic_Frog_State : Logic_Character_State
{
    public override void Init(CharacterParameter chara)
    {
        m_StateManager = new StateManager<STATE, CharacterBase>();
        m_StateManager.AddState(STATE.WAIT, typeof(State_Character_Wait), Owner);
        m_StateManager.AddState(STATE.DAMAGE, typeof(CharacterDamageState), Owner);
        m_StateManager.AddState(STATE.FROG_JUMP_ATTACK, typeof(FrogJumpAttackState), Owner);
        m_StateManager.AddState(STATE.FROG_BUBBLE_ATTACK, typeof(FrogBubbleAttackState), Owner);
        m_StateManager.AddState(STATE.FROG_TONGUE_ATTACK, typeof(FrogTongueAttackState), Owner);
        m_StateManager.AddState(STATE.FROG_TONGUE_ATTACK_WARNING, typeof(FrogTongueAttackWarningState), Owner);
        m_StateManager.AddState(STATE.FROG_SLEEP, typeof(FrogSleepState), Owner);
        m_StateManager.AddState(STATE.FROG_SLEEP_WAIT, typeof(FrogSleepWaitState), Owner);
        m_StateManager.AddState(STATE.DIE, typeof(State_Character_Die), Owner);

        m_StateManager.Change(STATE.WAIT);
    }
}
