/*
 * Plays the character's weapon and movement effects keyed by WeaponAttackEffectID, resolving each
 * ID to an effect path through one loader shared by every instance. Most paths are read from
 * EffectManager's EffectParam when that loader is first built; a few are literal resource paths.
 * PlayEffectOneShot sends rod attack levels and combo links through local routines that play the
 * effect, orient or attach it, and schedule its stop after the effect's longest duration, while
 * every other ID goes to the base player. GetChasingTarget picks the bone or locator an effect
 * follows from the HumanBones and WeaponControl components cached in Awake, so Awake must run
 * before these calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponAttackEffectPlayer : ID2PathEffectPlayerBase<WeaponAttackEffectID> {
    /// <summary>
    /// Kept as a constant for the WallRebound entry, the one path in the table that is neither read
    /// from EffectParam nor written inline.
    /// </summary>
    private const string WallReboundEffectPath = "Effects/Wall_Bound/Wall_Bound";
    /// <summary>
    /// Static, so one loader and its loaded state serve every instance of this component.
    /// </summary>
    private static ID2PathEffectLoader<WeaponAttackEffectID> _sharedEffectLoader;
    private HumanBones _humanBones;
    private WeaponControl _weaponControl;

    /// <summary>
    /// Built on first read, so EffectManager's singleton must be available by then; every
    /// EffectParam entry in the table is read during that construction.
    /// </summary>
    public static ID2PathEffectLoader<WeaponAttackEffectID> SharedEffectLoader {
        get {
            // Later reads reuse the same loader, so values in EffectParam that change after this
            // point never reach the table.
            if (_sharedEffectLoader == null) {
                // The collection initializer adds each pair through Dictionary.Add, which throws
                // on a repeated key, so each WeaponAttackEffectID may appear only once; IDs not
                // listed are absent from the mapping handed to the loader.
                _sharedEffectLoader = new ID2PathEffectLoader<WeaponAttackEffectID>(
                    new Dictionary<WeaponAttackEffectID, string> {
                                      {
                                          WeaponAttackEffectID.Dash,
                                          Singleton<EffectManager>.I.EffectParam.Player_RubberHit
                                      },
                                      {
                                          WeaponAttackEffectID.RunningTrail,
                                          Singleton<EffectManager>.I.EffectParam.Player_RunTrail
                                      },
                                      {
                                          WeaponAttackEffectID.RunningDust,
                                          Singleton<EffectManager>.I.EffectParam.Player_RunningDust
                                      },
                                      {
                                          WeaponAttackEffectID.WeaponTrail,
                                          Singleton<EffectManager>.I.EffectParam.Player_WeaponTrail
                                      },
                                      {
                                          WeaponAttackEffectID.BladeHit,
                                          Singleton<EffectManager>.I.EffectParam.Player_BladeHit
                                      },
                                      {
                                          WeaponAttackEffectID.BladeHitMoji,
                                          Singleton<EffectManager>.I.EffectParam.Player_BladeHitMoji
                                      },
                                      {
                                          WeaponAttackEffectID.BladeAttackLevel1,
                                          Singleton<EffectManager>.I.EffectParam.Player_BladeAttack_Level1
                                      },
                                      {
                                          WeaponAttackEffectID.BladeAttackLevel2,
                                          Singleton<EffectManager>.I.EffectParam.Player_BladeAttack_Level2
                                      },
                                      {
                                          WeaponAttackEffectID.BladeAttackLevel3,
                                          Singleton<EffectManager>.I.EffectParam.Player_BladeAttack_Level3
                                      },
                                      {
                                          WeaponAttackEffectID.LanceHit,
                                          "Effects/Player/HitEff/LanceHitEff_01"
                                      },
                                      {
                                          WeaponAttackEffectID.LanceCharge,
                                          Singleton<EffectManager>.I.EffectParam.Player_LanceCharge
                                      },
                                      {
                                          WeaponAttackEffectID.LanceTrailLevel1,
                                          Singleton<EffectManager>.I.EffectParam.Player_Lance_Run1
                                      },
                                      {
                                          WeaponAttackEffectID.LanceTrailLevel2,
                                          Singleton<EffectManager>.I.EffectParam.Player_Lance_Run2
                                      },
                                      {
                                          WeaponAttackEffectID.LanceTrailLevel3,
                                          Singleton<EffectManager>.I.EffectParam.Player_Lance_Run3
                                      },
                                      {
                                          WeaponAttackEffectID.RodHit,
                                          "Effects/Player/HitEff/RodHitEff_01"
                                      },
                                      {
                                          WeaponAttackEffectID.RodHitMoji,
                                          "Effects/Moji/Player/Rod_moji"
                                      },
                                      {
                                          WeaponAttackEffectID.RodAttackLevel1,
                                          Singleton<EffectManager>.I.EffectParam.Player_Rod_Level1
                                      },
                                      {
                                          WeaponAttackEffectID.RodAttackLevel2,
                                          Singleton<EffectManager>.I.EffectParam.Player_Rod_Level2
                                      },
                                      {
                                          WeaponAttackEffectID.RodAttackLevel3,
                                          Singleton<EffectManager>.I.EffectParam.Player_Rod_Level3
                                      },
                                      {
                                          WeaponAttackEffectID.GloveHit,
                                          "Effects/Player/HitEff/GloveHitEff_01"
                                      },
                                      {
                                          WeaponAttackEffectID.GloveHitMoji,
                                          "Effects/Moji/Player/Glove_moji"
                                      },
                                      {
                                          WeaponAttackEffectID.GloveAttackLevel1,
                                          Singleton<EffectManager>.I.EffectParam.Player_GloveAttack_Level1
                                      },
                                      {
                                          WeaponAttackEffectID.GloveAttackLevel2,
                                          Singleton<EffectManager>.I.EffectParam.Player_GloveAttack_Level2
                                      },
                                      {
                                          WeaponAttackEffectID.GloveAttackLevel3,
                                          Singleton<EffectManager>.I.EffectParam.Player_GloveAttack_Level3
                                      },
                                      {
                                          WeaponAttackEffectID.HammerAttackLevel1,
                                          Singleton<EffectManager>.I.EffectParam.Player_HammerAttack_Level1
                                      },
                                      {
                                          WeaponAttackEffectID.HammerAttackLevel2,
                                          Singleton<EffectManager>.I.EffectParam.Player_HammerAttack_Level2
                                      },
                                      {
                                          WeaponAttackEffectID.HammerAttackLevel3,
                                          Singleton<EffectManager>.I.EffectParam.Player_HammerAttack_Level3
                                      },
                                      {
                                          WeaponAttackEffectID.HammerHit,
                                          Singleton<EffectManager>.I.EffectParam.Player_HammerHit
                                      },
                                      {
                                          WeaponAttackEffectID.HammerHitMoji,
                                          Singleton<EffectManager>.I.EffectParam.Player_HammerHitMoji
                                      },
                                      {
                                          WeaponAttackEffectID.WallRebound,
                                          WallReboundEffectPath
                                      },
                                      {
                                          WeaponAttackEffectID.ComboLink_Floor,
                                          Singleton<EffectManager>.I.EffectParam.Player_ComboLinkFloor
                                      },
                                      {
                                          WeaponAttackEffectID.ComboLink_Hand,
                                          Singleton<EffectManager>.I.EffectParam.Player_ComboLinkHand
                                      }
                                  });
            }
            // Every call after the first returns the same instance.
            return _sharedEffectLoader;
        }
    }

    /// <summary>
    /// Points the base class at the shared loader so every instance resolves IDs against one
    /// mapping.
    /// </summary>
    protected override ID2PathEffectLoader<WeaponAttackEffectID> EffectLoader {
        get {
            return SharedEffectLoader;
        }
    }

    /// <summary>
    /// The position argument is passed on only in the default branch; the rod and combo link
    /// routines do not use it.
    /// </summary>
    public override void PlayEffectOneShot(WeaponAttackEffectID effectID, Vector3 position) {
        switch (effectID) {
            // All three rod levels share one routine; the level only changes which path is looked
            // up.
            case WeaponAttackEffectID.RodAttackLevel1:
            case WeaponAttackEffectID.RodAttackLevel2:
            case WeaponAttackEffectID.RodAttackLevel3:
                RodAttack(effectID);
                break;
            // Both combo link variants share one routine, which, unlike RodAttack, attaches the
            // effect to a chasing target.
            case WeaponAttackEffectID.ComboLink_Floor:
            case WeaponAttackEffectID.ComboLink_Hand:
                ComboLink(effectID);
                break;
            // Every other ID, including the hits and trails listed in the table, goes to the base
            // implementation with the given position.
            default:
                base.PlayEffectOneShot(effectID, position);
                break;
        }
    }

    /// <summary>
    /// Returns the transform an effect should follow, or null for every ID not listed; each
    /// non-null case reads fields set in Awake, so a call before Awake throws a null reference
    /// exception.
    /// </summary>
    protected override Transform GetChasingTarget(WeaponAttackEffectID effectType) {
        switch (effectType) {
            // The running trail follows the hip, while running dust and the three lance trail
            // levels follow the root bone.
            case WeaponAttackEffectID.RunningTrail:
                return _humanBones.Hip;
            case WeaponAttackEffectID.RunningDust:
            case WeaponAttackEffectID.LanceTrailLevel1:
            case WeaponAttackEffectID.LanceTrailLevel2:
            case WeaponAttackEffectID.LanceTrailLevel3:
                return _humanBones.Root;
            case WeaponAttackEffectID.WeaponTrail:
                return _humanBones.RightHand;
            // The lance charge follows the weapon's top locator rather than a body bone.
            case WeaponAttackEffectID.LanceCharge:
                return _weaponControl.TopLocator;
            // These two cases supply what ComboLink attaches: the floor variant to the root and
            // the hand variant to the right hand.
            case WeaponAttackEffectID.ComboLink_Floor:
                return _humanBones.Root;
            case WeaponAttackEffectID.ComboLink_Hand:
                return _humanBones.RightHand;
            default:
                return null;
        }
    }

    /// <summary>
    /// Caches the components read by GetChasingTarget and RodAttack, looked up through UnityUtils
    /// with this component as the source.
    /// </summary>
    private void Awake() {
        _humanBones = UnityUtils.GetComponent<HumanBones>(this, true);
        _weaponControl = UnityUtils.GetComponent<WeaponControl>(this, true);
    }

    /// <summary>
    /// Plays a rod attack level, turns it to match the root bone's current rotation, and schedules
    /// its stop after its longest duration.
    /// </summary>
    private void RodAttack(WeaponAttackEffectID effectID) {
        EffectLoader.EnsureEffectsLoaded();
        string effectPath = EffectLoader.GetEffectPath(effectID);
        EffectBase effect = BasePlayer.PlayEffect(effectPath, false);
        effect.RefreshParticles();
        effect.transform.rotation = _humanBones.Root.rotation;
        // The stop delay is the effect's reported maximum duration; with a duration of 1.5
        // seconds, StopEffect runs 1.5 seconds after this call.
        float maxDuration = effect.GetMaxDuration();
        // The delegate captures this call's effect, so overlapping rod attacks each stop their own
        // instance.
        AIUtil.InvokeAfterSeconds(this, delegate {
            BasePlayer.StopEffect(effect);
        }, maxDuration);
    }

    /// <summary>
    /// Plays a combo link effect, attaches it to the transform from GetChasingTarget when the
    /// effect carries a Chaser, and schedules its stop after its longest duration.
    /// </summary>
    private void ComboLink(WeaponAttackEffectID effectID) {
        EffectLoader.EnsureEffectsLoaded();
        Transform chasingTarget = GetChasingTarget(effectID);
        string effectPath = EffectLoader.GetEffectPath(effectID);
        EffectBase effect = BasePlayer.PlayEffect(effectPath, false);
        // Unity's bool conversion also treats a destroyed effect as missing; on this early return
        // no stop is scheduled.
        if (!effect) {
            return;
        }
        float maxDuration = effect.GetMaxDuration();
        // Effects without a Chaser still play and stop, but are left unattached.
        Chaser component = effect.GetComponent<Chaser>();
        if (component != null) {
            component.Target = chasingTarget;
        }
        // Scheduled on this component, with the delegate capturing this call's effect so each
        // combo link stops its own instance.
        AIUtil.InvokeAfterSeconds(this, delegate {
            BasePlayer.StopEffect(effect);
        }, maxDuration);
    }
}
