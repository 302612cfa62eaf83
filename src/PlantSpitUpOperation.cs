/*
 * Carries the spit point and damage from Plant.CreateSpitUpOperation to PlantOperator.SpitUp.
 */
using UnityEngine;

/// <summary>
/// モンスター「プラント」が食べているキャラを吐く命令
/// </summary>
public class PlantSpitUpOperation : Operation
{
	public Vector3 Point;
	public int Damage;
}
