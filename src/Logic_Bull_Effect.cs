/*
 * Manages the bull's visual effects. It keeps at most one idle effect, chosen by level and made to
 * follow the bull. It also keeps a run-smoke effect that is parented to the bull and replayed,
 * plays a one-shot collision effect and builds hit-effect parameters for the bull's attacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Logic_Bull_Effect : Logic_Character_Effect
{
	public Bull Owner
	{
		get { return (Bull)base.Owner; }
	}

	public EffectBase CurrentIdleEffect { get; private set; }
	public EffectBase CurrentIdleRunEffect { get; private set; }

	protected override IEnumerable<string> UniqueEffects
	{
		get
		{
			yield return Parameter.Bull_Idle1;
			yield return Parameter.Bull_Idle2;
			yield return Parameter.Bull_Idle3;
			yield return Parameter.Bull_Hit;
			yield return Parameter.Bull_Idle_Run;
			yield return Parameter.Bull_Collide;
		}
	}

	public int IdleEffectLevels
	{
		get { return 3; }
	}

	public EffectBase BeginIdleEffect(int level)
	{
		// Ending the previous idle effect first keeps only one in play at a time.
		EndIdleEffect();

		// Valid levels are 0 to 2, matching IdleEffectLevels; the chaser setup below relies on one
		// of these cases having set CurrentIdleEffect.
		switch (level)
		{
			case 0:
			CurrentIdleEffect = ActivateEffect(Parameter.Bull_Idle1, Owner.CacheTrans.position, false);
			break;
			case 1:
			CurrentIdleEffect = ActivateEffect(Parameter.Bull_Idle2, Owner.CacheTrans.position, false);
			break;
			case 2:
			CurrentIdleEffect = ActivateEffect(Parameter.Bull_Idle3, Owner.CacheTrans.position, false);
			break;
		}

		// Points the effect's Chaser at the bull's transform with a fixed 90 degree X rotation and
		// updates its position straight away.
		var chaser = CurrentIdleEffect.GetComponent<Chaser>();
		chaser.Target = Owner.CacheTrans;
		chaser.Rotation = new Vector3(90, 0, 0);
		chaser.UpdatePosition();

		return CurrentIdleEffect;
	}

	public void EndIdleEffect()
	{
		// Unity's bool conversion is also false for a destroyed object, so a destroyed effect is
		// not deactivated again.
		if (CurrentIdleEffect)
		{
			DeactivateEffect(CurrentIdleEffect);
			CurrentIdleEffect = null;
		}
	}

	public EffectBase IdleRunEffect()
	{
		// Created only once, parented to the bull with its local transform cleared; later calls
		// replay that same instance.
		if (CurrentIdleRunEffect == null)
		{
			CurrentIdleRunEffect = ActivateEffect(Parameter.Bull_Idle_Run, Vector3.zero, false);
			CurrentIdleRunEffect.CacheTrans.parent = Owner.CacheTrans;
			CurrentIdleRunEffect.ClearLocal();
		}
		else
		{
			CurrentIdleRunEffect.Play();
		}
		return CurrentIdleRunEffect;
	}

	public void Collide()
	{
		ActivateEffectOneShot(Parameter.Bull_Collide);
	}

	public override HitEffectOperation CreateHitEffectParameter()
	{
		return new HitEffectOperation
		{
			Attacker = Owner,
			EffectPath = Parameter.Bull_Hit
		};
	}
}
