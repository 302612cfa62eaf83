/*
 * Idle state for the bull. Awake preloads one instance each of the three idle effects and the run
 * effect. The rigidbody stays frozen while the state is active, and Update starts the run smoke.
 */
using UnityEngine;

public class State_Bull_Wait : State<CharacterBase>
{
	public Bull Owner { get { return (Bull)base.Owner; } }

	private void Awake()
	{
		Singleton<EffectManager>.I.LoadEffect(Singleton<EffectManager>.I.EffectParam.Bull_Idle1, 1);
		Singleton<EffectManager>.I.LoadEffect(Singleton<EffectManager>.I.EffectParam.Bull_Idle2, 1);
		Singleton<EffectManager>.I.LoadEffect(Singleton<EffectManager>.I.EffectParam.Bull_Idle3, 1);
		Singleton<EffectManager>.I.LoadEffect(Singleton<EffectManager>.I.EffectParam.Bull_Idle_Run, 1);
	}

	public override void OnEnter()
	{
		Owner.FreezeRigidbody();
	}

	private void Update()
	{
		UpdateEffect();
		CreateRunSmoke();
	}

	public override void OnExit()
	{
		// Leaving the state ends the idle effect and restores physics.
		Owner.Effect.EndIdleEffect();
		Owner.UnfreezeRigidbody();
	}

	private void CreateRunSmoke()
	{
		var state = Owner.Animation.AnimatorStateInfo;
		// The fractional part of normalizedTime is the position within the current loop; for
		// example, 2.65 gives 0.65. The smoke starts from 60% of the loop on, but only while no
		// run effect exists.
		var animationCyclePosition = state.normalizedTime % 1;
		if (animationCyclePosition >= 0.6f && Owner.Effect.CurrentIdleRunEffect == null)
		{
			Owner.Effect.IdleRunEffect();
		}
		else if (animationCyclePosition >= 0.99f)
		{
		}
	}

	private void UpdateEffect()
	{
	}
}
