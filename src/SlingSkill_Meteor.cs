/*
 * Throws a large fire meteor through the shared throw-object flow; the ground-hit override only
 * calls the base version unchanged.
 */
using UnityEngine;

public class SlingSkill_Meteor : SlingSkill_ThrowObject
{
	public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } } 
	protected override string EFFECT_PATH { get { return "Effects/Sling_Skill/prefab/fire_Meteor_big"; } }

	protected override void CreateHitGroundEffect(Vector3 hit_pos)
	{
		base.CreateHitGroundEffect(hit_pos);
	}
}
