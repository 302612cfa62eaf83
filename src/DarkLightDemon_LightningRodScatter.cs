/*
 * Spawns lightning rods as scattered children, always at one named child point, whatever direction
 * is passed in.
 */
using UnityEngine;

public class DarkLightDemon_LightningRodScatter : ChildScatter
{
	const string SPAWN_POINT_NAME = "LightningRodSpawnPoint";

	protected override GameObject CreateChild(Vector3 spawnPoint)
	{
		return LightningRod.Create(spawnPoint).gameObject;
	}

	protected override Vector3 GetChildSpawnPoint(Vector3 direction)
	{
		return transform.Find(SPAWN_POINT_NAME).position;
	}
}
