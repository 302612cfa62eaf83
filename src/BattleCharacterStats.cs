using UnityEngine;

/// <summary>
/// 戦闘に必要なステータス。GetStats が毎回新しく作って返すので、受け取った側が書き換えてよい。
/// </summary>
public class BattleCharacterStats
{
	/// <summary>
	/// Attack power per attack number; a character without attacks has none.
	/// </summary>
	public float[] AttackPowers = new float[0];

	public float Defense;

	public float AttackMultiplier = 1.0f;

	public float DefenseMultiplier = 1.0f;

	public float ComboMultiplier = 1.0f;

	/// <summary>
	/// The way the character faces.
	/// </summary>
	public Vector3 Direction = Vector3.forward;

	/// <summary>
	/// Null when the character takes every attribute at full effect.
	/// </summary>
	public IAttackAttributeEffectivenessProvider AttackAttributeEffectivenessProvider;

	public static BattleCharacterStats Default {
		get { return new BattleCharacterStats(); }
	}
}
