using UnityEngine;

/// <summary>
/// 攻撃力からダメージを計算する。乱数の幅とフラグは Logic_Character_Status.DirectDamage が後でかける。
/// </summary>
public static class DamageUtils
{
	/// <summary>
	/// Damage is the whole hit, ComboDamage the part of it that the combo added.
	/// </summary>
	public struct Result
	{
		public int Damage;
		public int ComboDamage;
		public bool IsCritical;
	}

	public static Result CalculateDamage(IBattleCharacter attacker, IBattleCharacter target, float attack, Vector3? direction = null)
	{
		return CalculateDamage(attacker, target, attack, direction, AttackAttributes.NONE, false, false);
	}

	public static Result CalculateDamage(IBattleCharacter attacker, IBattleCharacter target, AttackInfo info)
	{
		return CalculateDamage(attacker, target, info.Attack, info.Direction, info.Attributes, info.NoCritical, info.NoComboDamage);
	}

	/// <summary>
	/// attack × attacker's AttackMultiplier × 100 / (100 + target's Defense × DefenseMultiplier) ×
	/// the target's effectiveness for the attributes × the weak point's multiplier; the combo then
	/// adds (ComboMultiplier - 1) of that. For example attack 100 on defense 100 deals 50, and 75
	/// at a combo multiplier of 1.5 (ComboDamage 25).
	/// </summary>
	private static Result CalculateDamage(IBattleCharacter attacker, IBattleCharacter target, float attack, Vector3? direction, AttackAttributes attributes, bool noCritical, bool noComboDamage)
	{
		var attackerStats = attacker.GetStats();
		var targetStats = target.GetStats();
		var result = new Result();

		float damage = attack * attackerStats.AttackMultiplier;
		damage *= 100.0f / (100.0f + Mathf.Max(targetStats.Defense * targetStats.DefenseMultiplier, 0.0f));
		if (targetStats.AttackAttributeEffectivenessProvider != null)
		{
			damage *= targetStats.AttackAttributeEffectivenessProvider.GetEffectiveness(attributes);
		}

		// 弱点部位に当たるとクリティカル
		var weakPoint = noCritical || direction == null ? null : FindWeakPoint(target, targetStats.Direction, direction.Value);
		if (weakPoint != null)
		{
			damage *= weakPoint.DamageMultiplier;
			result.IsCritical = true;
		}

		result.Damage = Mathf.RoundToInt(damage);
		if (!noComboDamage)
		{
			// A combo multiplier below 1 adds nothing rather than taking damage away.
			result.ComboDamage = Mathf.RoundToInt(damage * Mathf.Max(attackerStats.ComboMultiplier - 1.0f, 0.0f));
			result.Damage += result.ComboDamage;
		}
		return result;
	}

	/// <summary>
	/// The weak point of a monster on the side the attack strikes: the side facing the attacker,
	/// as an angle from the monster's front (AngleOffset 180 is its back, AngleSize the width).
	/// </summary>
	private static WeakPoint FindWeakPoint(IBattleCharacter target, Vector3 facing, Vector3 direction)
	{
		var monster = target as Monster;
		if (monster == null || monster.Parameter.WeakPoints == null)
		{
			return null;
		}
		Vector3 struckSide = -direction;
		float angle = Mathf.Atan2(struckSide.x, struckSide.z) * Mathf.Rad2Deg - Mathf.Atan2(facing.x, facing.z) * Mathf.Rad2Deg;
		foreach (var weakPoint in monster.Parameter.WeakPoints)
		{
			if (Mathf.Abs(Mathf.DeltaAngle(angle, weakPoint.AngleOffset)) <= weakPoint.AngleSize / 2.0f)
			{
				return weakPoint;
			}
		}
		return null;
	}
}
