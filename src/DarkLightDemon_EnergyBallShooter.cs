/*
 * Fires energy balls for the character on the same GameObject. Awake caches that CharacterBase as
 * the owner, each bullet is loaded from a Resources prefab, and it spawns at a named child
 * locator.
 */
using UnityEngine;

public class DarkLightDemon_EnergyBallShooter : Shooter
{
	const string PREFAB_PATH = "Prefabs/Battle/Other/EnergyBall";
	const string LOCATOR_NAME = "EnergyBallLocator";

	CharacterBase _owner;

	protected override CharacterBase Owner
	{
		get
		{
			return _owner;
		}
	}

	protected override int AttackNumber
	{
		get { return 0; }
	}

	protected override Bullet GetBulletPrefab()
	{
		return (Bullet)Resources.Load(PREFAB_PATH, typeof(Bullet));
	}

	protected override Vector3 GetBulletSpawnPoint()
	{
		// Transform.Find without a path searches only direct children, so the locator must be an
		// immediate child.
		return transform.Find(LOCATOR_NAME).position;
	}

	void Awake()
	{
		_owner = GetComponent<CharacterBase>();
	}

}
