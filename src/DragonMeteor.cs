/*
 * Meteor stage gimmick. Create loads the prefab from Resources by path, instantiates it and
 * initializes it with the given owner.
 */
using UnityEngine;


public class DragonMeteor : StageGimmickBase {
	public const float Radius = 0.8f;
	private const string meteoritePrefabPath = "Prefabs/Battle/Monster/Dragon/DragonMeteor";

	public static DragonMeteor Create(CharacterBase owner)
	{
		DragonMeteor prefab = (DragonMeteor)Resources.Load(meteoritePrefabPath, typeof(DragonMeteor));
		DragonMeteor obj = (DragonMeteor)GameObject.Instantiate(prefab);
		obj.Init(owner);
		return obj;
	}
}
