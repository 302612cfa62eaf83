/*
 * Mushroom monster tuning: jump attack reach, plus the spawn range, count per shot, HP and defense
 * of the small mushrooms it throws.
 */
using UnityEngine;

public class MushroomParameter : MonsterParameter
{
	public int AttackCancelBonusDamage;
	
	public float JumpAttackRange = 8f;
	public float SmallMushroomMinRange = 4f;
	public float SmallMushroomMaxRange = 8f;
	public int SmallMushroomsPerOneShot = 8;
	public int SmallMushroomHP = 100;
	public int SmallMushroomDefense = 1;
}
