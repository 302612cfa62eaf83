/*
 * Dragon monster values; both stone counts are fixed at 8 in their getters, so the inspector
 * cannot change them.
 */
using UnityEngine;

public class DragonParameter : MonsterParameter {
	public int MinStoneCount { get{return 8; } }
	public int MaxStoneCount { get{return 8; } }

	public float BonusDamageAfterBreath = 1000f;

	public float TailAttackRange = 6f;
	public float TailAttackCentralAngle = 90f;	// 90度ならヘッドアタックとほぼ同じ
}
