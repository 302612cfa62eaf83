/*
 * Slime monster parameters, adding only a model scale that defaults to one.
 */
using UnityEngine;

public class SlimeParameter : MonsterParameter
{
	public Vector3 Scale = Vector3.one;
}
