/*
 * Builds the bull's state machine. Wait and skill attack use bull-specific states, damage and
 * death use the shared character states, and the bull starts in wait.
 */
using UnityEngine;

public class Logic_Bull_State : Logic_Character_State
{
	//-------------------------------------------------------
	// 初期化関連
	//-------------------------------------------------------
	public override void Init( CharacterParameter chara )
	{
		// Each Init replaces any earlier manager with a fresh one.
		m_StateManager = new StateManager<STATE, CharacterBase>();

		m_StateManager.AddState( STATE.WAIT,			typeof(State_Bull_Wait), Owner );
		m_StateManager.AddState( STATE.SKILL_ATTACK,	typeof(State_Bull_SkillAttack), Owner );
		m_StateManager.AddState( STATE.DAMAGE,			typeof(State_Character_Damage), Owner );
		m_StateManager.AddState( STATE.DIE,				typeof(State_Character_Die), Owner );

		m_StateManager.Change( STATE.WAIT );
	}
}
