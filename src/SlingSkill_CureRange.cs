/*
 * Cure skill with a larger 2.0 unit healing splash and its own ground effect, inheriting all other
 * behaviour from SlingSkill_Cure.
 */
using UnityEngine;

public class SlingSkill_CureRange : SlingSkill_Cure {
    public override string EFFECT_WORLD_PATH{
        get{
            return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01";
        }
    }
	
	protected override string EFFECT_PATH //READONLY
	{
		get { return "Effects/Sling_Skill/prefab/sacredGround_03"; }
	}

    protected override float SPLASH_ATTACK_RADIUS { get { return 2.0f; } }
}
