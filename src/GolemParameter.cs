/*
 * Golem monster tuning: stone count range, spread, HP and defense, plus exhaustion damage values;
 * the stone hit radius is fixed at 1 in its getter.
 */
using UnityEngine;

public class GolemParameter : MonsterParameter {
	public int MinStoneNum;
	public int MaxStoneNum;
	public int MaxStoneRange;
	public int StoneHP;
	public int StoneDefense;
	public int ExhaustionDamageLimit = 100;
	public int ExhaustionBonusDamage = 100;
	
	/// <summary>
	/// 石のCSと被攻撃判定用
	/// </summary>
	public float StoneHitRadius {
		get { return 1f; }
	}
}
