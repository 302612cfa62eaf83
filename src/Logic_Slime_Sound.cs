/*
 * Gives the base class the slime's idle, damage and death sound paths, and adds AttackSE, which
 * SlimeAttackState plays when it exits.
 */
using UnityEngine;

/// <summary>
/// スライムの効果音
/// </summary>
public class Logic_Slime_Sound : Logic_Character_Sound
{
	protected override string IdleSE			{get {return Parameter.Slime_Idle;}}
	protected override string DamageSE			{get {return Parameter.Slime_Damage;}}
	protected override string DieSE				{get {return Parameter.Slime_Die;}}


	public void AttackSE()
	{
		PlaySE(Parameter.Slime_Attack);
	}
}
