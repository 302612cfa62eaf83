/*
 * Builds the demon's state machine. It uses the shared wait state, the player damage and death
 * states and a demon-specific skill attack, and it starts in wait.
 */
using UnityEngine;

public class Logic_DarkLightDemon_State : Logic_Character_State
{
	//-------------------------------------------------------
	// 初期化関連
	//-------------------------------------------------------
	public override void Init( CharacterParameter charaParam )
	{
		m_StateManager = new StateManager<STATE, CharacterBase>();

		m_StateManager.AddState(STATE.WAIT, typeof(State_Character_Wait), Owner);
		m_StateManager.AddState(STATE.DAMAGE, typeof(State_Player_Damage), Owner);
		m_StateManager.AddState(STATE.DIE, typeof(State_Player_Die), Owner);
		m_StateManager.AddState(STATE.SKILL_ATTACK, typeof(State_DarkLightDemon_SkillAttack), Owner);
		// Marks the skill attack as the state to resume into.
		ResumeState = STATE.SKILL_ATTACK;

		m_StateManager.Change(STATE.WAIT);
	}
}
