/*
 * A blade skill variant that preloads five instances of a fence-gate effect, spawns one where the
 * throw hits the ground, and unloads that effect when the component is destroyed.
 */
using UnityEngine;

public class SlingSkill_Fencegate : SlingSkill_Blade
{
    readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/Fence_gate";

    public SlingSkill_Fencegate()
    {
    }
    public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }


    protected override void LoadEffect()
    {
        Singleton<EffectManager>.I.LoadEffect(EFFECT_PATH, 5);
        base.LoadEffect();
    }

    protected override void CreateHitGroundEffect(Vector3 hit_pos)
    {
        Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH, hit_pos);
    }

    void OnDestroy()
    {
        // The unload is skipped when no manager instance exists at destroy time.
        if (Singleton<EffectManager>.I != null)
        {
            Singleton<EffectManager>.I.UnloadEffect(EFFECT_PATH, false);
        }
    }
}
