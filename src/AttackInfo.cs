using UnityEngine;

/// <summary>
/// 攻撃の情報。DamageUtils.CalculateDamage がダメージに変える。
/// </summary>
public class AttackInfo
{
	public int Attack;

	/// <summary>
	/// The way the attack travels, from the attacker to the target; null until CreateDamageOperation
	/// fills it in.
	/// </summary>
	public Vector3? Direction;

	public AttackAttributes Attributes;

	public bool NoCritical;

	public bool NoComboDamage;
}
