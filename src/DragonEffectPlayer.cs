/*
 * Registers the dragon's effect aliases and their resource paths once, in the static constructor,
 * before the type is first used. Dragon and its states refer to effects only by these keys, for
 * example "IDLE" in Init and "SHOCKWAVE" in Shockwave.
 */
using UnityEngine;

public class DragonEffectPlayer : EffectPlayerTemplate<DragonEffectPlayer>
{
    /// <summary>
    /// A static constructor runs at most once for this closed type, so each alias is added a single
    /// time.
    /// </summary>
    static DragonEffectPlayer()
    {
        SharedEffectPathsForAliases.Add("IDLE",                 "Effects/Enemy/Dragon/Dragon_Idle");
        SharedEffectPathsForAliases.Add("ROAR",                 "Effects/Enemy/Dragon/Dragon_idle_Breath");
        SharedEffectPathsForAliases.Add("SHOCKWAVE",            "Effects/Enemy/Dragon/Dragon_land");
        SharedEffectPathsForAliases.Add("METEOR_DROP",          "Effects/Enemy/Dragon/Dragon_Meteor_miniD");
        SharedEffectPathsForAliases.Add("METEOR_ENVIRONMENT",   "Effects/Enemy/Dragon/Dragon_meteor");
        SharedEffectPathsForAliases.Add("METEOR_METEOR_BREATH", "Effects/Enemy/Dragon/Dragon_MeteorBreath");
        SharedEffectPathsForAliases.Add("METEOR_DESTROY",       "Effects/Enemy/Dragon/Dragon_Rock_Explosion");
        SharedEffectPathsForAliases.Add("FIRE_BALL_TRAIL",      "Effects/Enemy/Dragon/Dragon_fireBullet");
        SharedEffectPathsForAliases.Add("FIRE_BALL_EXPLOSION",  "Effects/Enemy/Dragon/Dragon_bullet_impact");
    }
}
