/*
 * A throw-object skill with the SpiralAir ground effect that plays the tornado sound before the
 * base class spawns that effect at the hit point.
 */
using UnityEngine;

public class SlingSkill_SpiralAir : SlingSkill_ThrowObject 
{
	public override string EFFECT_WORLD_PATH {
		get { 
			return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01";
		}
	}

	protected override string EFFECT_PATH {
		get { return "Effects/Sling_Skill/prefab/SpiralAir"; }
	}
	
	protected override void CreateHitGroundEffect(Vector3 hit_pos)
	{
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Tornado);
		base.CreateHitGroundEffect (hit_pos);
	}
}
