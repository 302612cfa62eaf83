/*
 * Manages the mushroom's visual effects. It lists every effect it owns to the base class, keeps
 * the two anger effects running as a pair while angry, and fires one-shot effects for jumping,
 * landing and small mushroom explosions.
 */
using System.Collections.Generic;
using UnityEngine;

public class Logic_Mushroom_Effect : Logic_Character_Effect
{
	/// <summary>
	/// Handle returned by ActivateEffects; null means not angry, so IsAngry and both anger guards
	/// depend on EndAnger resetting it to null.
	/// </summary>
	private EffectBase[] _angerEffects;

	public bool IsAngry
	{
		get { return _angerEffects != null; }
	}

	protected override IEnumerable<string> UniqueEffects
	{
		get
		{
			yield return Parameter.Mushroom_Idle;
			yield return Parameter.Mushroom_Idle_Moji;
			yield return Parameter.Mushroom_Hit;
			yield return Parameter.Mushroom_Swing;
			yield return Parameter.Mushroom_JumpWait;
			yield return Parameter.Mushroom_JumpMoji;
			yield return Parameter.Mushroom_DropMoji;
			yield return Parameter.Mushroom_SmallMushroomExplosion;
			yield return Parameter.Mushroom_Anger;
			yield return Parameter.Mushroom_AngerMoji;
		}
	}

	public void BeginAnger()
	{
		if (IsAngry)
		{
			return;
		}

		// The guard above stops a second call from activating another pair and losing the handle
		// to the first.
		_angerEffects = ActivateEffects(Parameter.Mushroom_Anger, Parameter.Mushroom_AngerMoji);
	}

	public void EndAnger()
	{
		if (!IsAngry)
		{
			return;
		}

		DeactivateEffects(_angerEffects);
		_angerEffects = null;
	}

	/// <summary>
	/// ジャンプに成功した演出
	/// </summary>
	public void Jump()
	{
		ActivateEffectOneShot(Parameter.Mushroom_JumpMoji);
	}

	/// <summary>
	/// ドシ～ンと落ちて、小瓶が飛ぶ演出
	/// </summary>
	public void Drop()
	{
		// One landing fires both the hit effect and the drop text effect.
		ActivateEffectOneShot(Parameter.Mushroom_Hit);
		
		ActivateEffectOneShot(Parameter.Mushroom_DropMoji);
	}

	/// <summary>
	/// スモールマッシュルームが爆発する演出
	/// </summary>
	public void SmallMushroomExlode(Vector3 position)
	{
		ActivateEffectOneShot(Parameter.Mushroom_SmallMushroomExplosion, position);
		// The bomb sound plays together with the explosion effect.
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_BombExpose);
	}
}
