/*
 * Builds a fresh state manager for the dragon that registers the shared wait, damage and die
 * states plus six dragon states, all bound to Owner. It then starts in DRAGON_FIRST_LANDING. The
 * STATE keys here are the ones the dragon operations switch to.
 */
using UnityEngine;

public class Logic_Dragon_State : Logic_Character_State {
	public override void Init(CharacterParameter charaParam) {
		this.m_StateManager = new StateManager<STATE, CharacterBase>();
		this.m_StateManager.AddState(STATE.WAIT, typeof(State_Character_Wait), this.Owner);
		this.m_StateManager.AddState(STATE.DAMAGE, typeof(CharacterDamageState), this.Owner);
		this.m_StateManager.AddState(STATE.DIE, typeof(State_Character_Die), this.Owner);
		this.m_StateManager.AddState(STATE.DRAGON_FIRST_LANDING, typeof(DragonFirstLandingState), this.Owner);
		this.m_StateManager.AddState(STATE.DRAGON_METEOR, typeof(DragonMeteorState), this.Owner);
		this.m_StateManager.AddState(STATE.DRAGON_TAIL_ATTACK, typeof(DragonTailAttackState), this.Owner);
		this.m_StateManager.AddState(STATE.DRAGON_FLYING_UP, typeof(DragonFlyingUpState), this.Owner);
		this.m_StateManager.AddState(STATE.DRAGON_FLYING_DOWN, typeof(DragonFlyingDownState), this.Owner);
		this.m_StateManager.AddState(STATE.DRAGON_FLYING_FIRE_BALL, typeof(DragonFlyingFireBallState), this.Owner);

		this.m_StateManager.Change(STATE.DRAGON_FIRST_LANDING);
	}
}
