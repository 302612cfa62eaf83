/*
 * Builds the mushroom's state machine with wait, damage, die and its three mushroom attack states,
 * all bound to the same owner, and then enters wait.
 */
using UnityEngine;

public class Logic_Mushroom_State : Logic_Character_State
{
	public override void Init(CharacterParameter charaParam)
	{
		m_StateManager = new StateManager<Logic_Character_State.STATE, CharacterBase>();

		m_StateManager.AddState(STATE.WAIT, typeof(State_Character_Wait), Owner);
		m_StateManager.AddState(STATE.MUSHROOM_JUMP_ATTACK, typeof(MushroomJumpAttackState), Owner);
		m_StateManager.AddState(STATE.MUSHROOM_SCATTER_ATTACK, typeof(MushroomScatterAttackState), Owner);
		m_StateManager.AddState(STATE.MUSHROOM_EXPLOSION_ATTACK, typeof(MushroomExplosionAttackState), Owner);
		m_StateManager.AddState(STATE.DAMAGE, typeof(State_Character_Damage), Owner);
		m_StateManager.AddState(STATE.DIE, typeof(State_Character_Die), Owner);
		// Change runs only after every AddState call, so WAIT is already registered when it is
		// entered.
		m_StateManager.Change(STATE.WAIT);
	}
}
