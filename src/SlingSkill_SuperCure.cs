/*
 * Two cure-skill variants that change only the ground effect and the splash radius: the single
 * variant uses 0.4 and the range variant uses 2, five times wider. Both share the same background
 * effect path.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SlingSkill_SuperCure : SlingSkill_Cure {

	public override string EFFECT_WORLD_PATH {
		get { 
			return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01";
		}
	}
	protected override string EFFECT_PATH {
		get { return "Effects/Sling_Skill/prefab/sacredGround_02"; }
	}
	protected override float SPLASH_ATTACK_RADIUS {
		get { return 0.4f; }
	}
}
public class SlingSkill_SuperCureRange : SlingSkill_Cure {

	public override string EFFECT_WORLD_PATH {
		get { 
			return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01";
		}
	}
	protected override string EFFECT_PATH {
		get { return "Effects/Sling_Skill/prefab/sacredGround_04"; }
	}
	protected override float SPLASH_ATTACK_RADIUS {
		get { return 2f; }
	}
}
