/*
 * A destroyable stage object with an HP ring that cannot be knocked back and whose defense is set
 * per instance. Create loads the prefab, sets HP and defense, places it with a random yaw and
 * registers it with StageObjectManager. Kill plays a destroy effect and unregisters it.
 */
using UnityEngine;
using System;

public class DragonStone : StageGimmickBase {
	public const float RADIUS = 0.8f;
	private const string PREFAB_PATH = "Prefabs/Battle/Monster/Dragon/DragonStone";

	private float _defense;

	public Dragon Owner {
		get { return (Dragon)base.Owner; }
	}

	public override BattleCharacterStats GetStats()
	{
		BattleCharacterStats stats = base.GetStats();
		// Only defense is overridden; all other stats come from the base.
		stats.Defense = this._defense;

		return stats;
	}

	protected override bool ShowHPRing
	{
		get { return true; }
	}

	public override bool CanKnockBack
	{
		get { return false; }
	}

	protected override bool IsDestroyable
	{
		get { return true; }
	}

	public static DragonStone Create(Golem owner, int hp, int defense, Vector3 position)
	{
		GameObject resource = (GameObject)Resources.Load(PREFAB_PATH);
		GameObject clone = (GameObject)GameObject.Instantiate(resource);
		var obj = clone.GetComponent<DragonStone>();

		obj.Init(owner);
		obj.MaxHP = hp;
		obj.HP = hp;
		obj._defense = defense;
		obj.CacheTrans.position = position;
		// Random.Range with ints excludes the maximum, giving a whole-degree yaw from 0 to 359.
		obj.CacheTrans.rotation = Quaternion.Euler(0.0f, UnityEngine.Random.Range(0, 360), 0.0f);

		StageObjectManager.I.AddStageObject(obj);

		return obj;
	}

	public override void Kill(CharacterBase attacker)
	{
		// The effect plays through the owner's effect player at the stone's position before the
		// base kill runs.
		Owner.EffectPlayer.PlayEffectOneShot("METEOR_DESTROY", CacheTrans.position);

		base.Kill(attacker);

		// シーン遷移時の存在を防くためにここで破棄 //
		StageObjectManager.I.RemoveStageObject(this);
	}
}
