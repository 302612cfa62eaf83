/*
 * Creates and plays the player's visual effects on top of the character effect base. Init builds
 * EffectSession objects for looping effects such as trails, dust and skill charges, and picks the
 * lance trail by weapon rarity. One-shot methods map a level, rarity or type to an effect path and
 * call ActivateEffectOneShot, while the bullet and sticky bomb methods return the live instance to
 * the caller. The sphere shield is the only state kept between calls here. BeginSphereShield
 * stores the instance and its scale, and EndSphereShield shrinks it with an iTween before
 * deactivating it and clearing the field. EffectSession wraps one path and keeps at most one
 * instance per session.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

//--------------------------------------------------
  // ロジッククラス, プレイヤーの実装部
  // エフェクト制御
//--------------------------------------------------

/// <summary>
/// プレイヤー（エフェクト制御）のロジッククラス
/// </summary>
public class Logic_Player_Effect : Logic_Character_Effect
{
  // 所有者
  new public Player Owner { get { return (Player)base.Owner; } }

  //--------------------------------------------------
  //   プレイヤーの効果
  //--------------------------------------------------

  /// <summary>
  /// プレイヤーの初期化を行う
  /// </summary>
  public override void Init(CharacterParameter chara)
  {
    base.Init(chara);

    // Sessions only store their path here; nothing plays until Begin is called on them.
    RunTrail = new EffectSession(this, Parameter.Player_RunTrail);
    WeaponTrail = new EffectSession(this, Parameter.Player_WeaponTrail);
    AttackWaitingDust = new EffectSession(this, Parameter.Player_AttackWaitingDust);
    RunningDust = new EffectSession(this, Parameter.Player_RunningDust);

    BladePulling = new EffectSession(this, Parameter.SlingSkill_BladePulling);
    LanceTipParticles = new EffectSession(this, Parameter.SlingSkill_LanceTipParticles);
    LanceHandParticles = new EffectSession(this, Parameter.SlingSkill_LanceHandParticles);
    LanceHandLoopParticles = new EffectSession(this, Parameter.SlingSkill_LanceHandParticles_Loop);
    RodPulling = new EffectSession(this, Parameter.SlingSkill_RodPulling);
    LanceCharge = new EffectSession(this, Parameter.Player_LanceCharge);

    // Rarity picks one of three lance run trails: A and S take Run2, SS and LE take Run3, and any
    // other rarity takes Run1. LanceHitEffect uses the same grouping.
    switch (Owner.WeaponControl.Parameter.Rarity)
    {
      default:
        LanceTrail = new EffectSession(this, Parameter.Player_Lance_Run1);
        break;
      case RARITY_TYPE.A:
      case RARITY_TYPE.S:
        LanceTrail = new EffectSession(this, Parameter.Player_Lance_Run2);
        break;
      case RARITY_TYPE.SS:
      case RARITY_TYPE.LE:
        LanceTrail = new EffectSession(this, Parameter.Player_Lance_Run3);
        break;
    }
  }

  /// <summary>
  /// スフィアシールドを展開済みかどうか
  /// </summary>
  public bool IsSphereShieldUnfolded { get { return _sphereShield != null; } }

  /// <summary>
  /// 走りトレイル
  /// </summary>
  public EffectSession RunTrail { get; private set; }

  /// <summary>
  /// 武器トレイル
  /// </summary>
  public EffectSession WeaponTrail { get; private set; }

  /// <summary>
  /// 攻撃待機ダスト
  /// </summary>
  public EffectSession AttackWaitingDust { get; private set; }

  /// <summary>
  /// 走りダスト
  /// </summary>
  public EffectSession RunningDust { get; private set; }

  /// <summary>
  /// 黛の・ブレード・ビートル専用スキル用
  /// </summary>
  public EffectSession BladePulling { get; private set; }

  /// <summary>
  /// ミチルの・ランス・ビートル専用スキル用
  /// </summary>
  public EffectSession LanceCharge { get; private set; }

  /// <summary>
  /// ミチルの・ランス・ビートル専用スキル用
  /// </summary>
  public EffectSession LanceTipParticles { get; private set; }
  
  /// <summary>
  /// ミチルの・ランス・ビートル専用スキル用
  /// </summary>
  public EffectSession LanceHandParticles { get; private set; }

  /// <summary>
  /// ミチルの・ランス・ビートル専用スキル用
  /// </summary>
  public EffectSession LanceHandLoopParticles { get; private set; }
  
  /// <summary>
  /// すどうの・ロッド・ビートル専用スキル用
  /// </summary>
  public EffectSession RodPulling { get; private set; }

  /// <summary>
  /// スリングのエフェクト
  /// </summary>
  public EffectBase SlingEffect { get { return m_SlingEffect; } }
  private EffectBase m_SlingEffect = null;

  /// <summary>
  /// プレイヤーのアイドル時のエフェクト
  /// </summary>
  public EffectBase IdleEffect { get { return m_IdleEffect; } }
  private EffectBase m_IdleEffect = null;

  /// <summary>
  /// 走りエフェクトのプレハブパス
  /// </summary>
  public override string RunEffect
  {
    get
    {
      return Parameter.PLayer_Run;
    }
  }

  /// <summary>
  /// 移動エフェクトのプレハブパス
  /// </summary>
  public string MoveEffect { get { return "Effects/" + Owner.Parameter.MoveEffectPath; } }

  /// <summary>
  /// The sequence is lazy, so each enumeration reads Parameter and Owner again, and MoveEffect
  /// reflects the owner's parameter at that moment.
  /// </summary>
  protected override IEnumerable<string> UniqueEffects
  {
    get
    {
      #region 固有エフェクト

      yield return RunEffect;
      yield return MoveEffect;
      
      yield return Parameter.Player_RunTrail;
      yield return Parameter.Player_AttackWaitingDust;
      yield return Parameter.Player_RunningDust;

      yield return Parameter.Player_SphereShield;
      yield return Parameter.Player_SphereShieldDestroy;

      yield return Parameter.Player_Squash;
      yield return Parameter.Player_Unsquash;

      yield return Parameter.Player_WeaponTrail;

      #region スペシャル

      // Each of the fourteen sling skill paths in this loop is yielded ten times, giving 140
      // entries, and consumers see the duplicates as separate entries.
      for (int i = 0; i < 10; i++)
      {
        yield return Parameter.SlingSkill_BladeBullet;
        yield return Parameter.SlingSkill_BladeBulletExplosion;
        yield return Parameter.SlingSkill_BladeBulletSmallExplosion;

        yield return Parameter.SlingSkill_StickyBombSticking;
        yield return Parameter.SlingSkill_StickyBombExplosion;
        yield return Parameter.SlingSkill_StickyBombMisfire;

        yield return Parameter.SlingSkill_GloveBullet;
        yield return Parameter.SlingSkill_GloveBulletExplosion;

        yield return Parameter.SlingSkill_RodDamageBullet;
        yield return Parameter.SlingSkill_RodRecoveryBullet;
        yield return Parameter.SlingSkill_RodBulletDamage;
        yield return Parameter.SlingSkill_RodBulletRecovery;
        yield return Parameter.SlingSkill_RodBulletMisfire;
        yield return Parameter.SlingSkill_RodPulling;
      }

      // Blade pulling and the three lance particle paths appear once, outside the loop.
      yield return Parameter.SlingSkill_BladePulling;

      yield return Parameter.SlingSkill_LanceTipParticles;
      yield return Parameter.SlingSkill_LanceHandParticles;
      yield return Parameter.SlingSkill_LanceHandParticles_Loop;

      #endregion

      #region ブレード

      yield return Parameter.Player_BladeAttack_Level1;
      yield return Parameter.Player_BladeAttack_Level2;
      yield return Parameter.Player_BladeAttack_Level3;

      #endregion

      #region グラブ

      // Region headers do not match their contents here; this region yields the blade hit paths
      // before the glove attacks. Only the order of the yields takes effect.
      yield return Parameter.Player_BladeHit;
      yield return Parameter.Player_BladeHitMoji;

      yield return Parameter.Player_GloveAttack_Level1;
      yield return Parameter.Player_GloveAttack_Level2;
      yield return Parameter.Player_GloveAttack_Level3;

      #endregion

      #region ハンマー

      yield return Parameter.Player_GloveHit;
      yield return Parameter.Player_GloveHitMoji;

      yield return Parameter.Player_HammerAttack_Level1;
      yield return Parameter.Player_HammerAttack_Level2;
      yield return Parameter.Player_HammerAttack_Level3;

      #endregion

      #region ロッド

      yield return Parameter.Player_HammerHit;
      yield return Parameter.Player_HammerHitMoji;

      yield return Parameter.Player_Rod_Level1;
      yield return Parameter.Player_Rod_Level2;
      yield return Parameter.Player_Rod_Level3;
      
      #endregion

      #region ランス

      yield return Parameter.Player_Lance_Run1;
      yield return Parameter.Player_Lance_Run2;
      yield return Parameter.Player_Lance_Run3;

      yield return Parameter.Player_Lance_Hit1;
      yield return Parameter.Player_Lance_Hit2;
      yield return Parameter.Player_Lance_Hit3;

      yield return Parameter.Player_LanceCharge;

      #endregion

      yield return Parameter.Player_RubberHit;

      #endregion
    }

  }

  /// <summary>
  /// 縮みエフェクトを再生する
  /// </summary>
  public void SquashEffect() { ActivateEffectOneShot(Parameter.Player_Squash); }

  /// <summary>
  /// 伸びエフェクトを再生する
  /// </summary>
  public void UnsquashEffect() { ActivateEffectOneShot(Parameter.Player_Unsquash); }

  /// <summary>
  /// The hit effect is placed at the given position and then rotated. Its rarity tiers match the
  /// lance trail chosen in Init.
  /// </summary>
  public void LanceHitEffect(Vector3 position, Quaternion rotation)
  {
    EffectBase effect = null;

    switch (Owner.WeaponControl.Parameter.Rarity)
    {
      default:
        effect = ActivateEffect(Parameter.Player_Lance_Hit1, position);
        break;
      case RARITY_TYPE.A:
      case RARITY_TYPE.S:
        effect = ActivateEffect(Parameter.Player_Lance_Hit2, position);
        break;
      case RARITY_TYPE.SS:
      case RARITY_TYPE.LE:
        effect = ActivateEffect(Parameter.Player_Lance_Hit3, position);
        break;
    }

    effect.transform.rotation = rotation;
  }

  /// <summary>
  /// Thresholds are inclusive: 60 or 50 gives THREE, 30 or 25 gives TWO, and 24.9, zero or any
  /// negative value gives ONE. A fraction such as 0.6 counts as 0.6 percent.
  /// </summary>
  public static HEALING_EFFECT_LEVEL GetHealingEffectLevel(float percent)
  {
    if (percent >= 50.0f)
    {
      return HEALING_EFFECT_LEVEL.THREE;
    }
    else if (percent >= 25.0f)
    {
      return HEALING_EFFECT_LEVEL.TWO;
    }

    return HEALING_EFFECT_LEVEL.ONE;
  }

  /// <summary>
  /// スフィアシールドを展開する
  /// </summary>
  public EffectBase BeginSphereShield()
  {
    // Returns null while a shield exists, including during the closing tween, because
    // _sphereShield is cleared only when that tween completes.
    if (IsSphereShieldUnfolded)
    {
      return null;
    }

    _sphereShield = ActivateEffect(Parameter.Player_SphereShield, false);
    // The scale is recorded on opening so the closing tween can shrink from it and restore it
    // afterwards.
    _sphereShieldOriginalScale = _sphereShield.transform.localScale;

    var chaser = _sphereShield.GetComponent<Chaser>();
    chaser.Chase = 0.3f;
    chaser.Target = Owner.Hip;

    return _sphereShield;
  }

  /// <summary>
  /// スフィアシールドを閉じる
  /// </summary>
  public void EndSphereShield()
  {
    if (!IsSphereShieldUnfolded)
    {
      return;
    }

    // The tween runs on the shield object, so an earlier close tween on the shield is stopped here.
    iTween.StopByName(_sphereShield.gameObject, "endSphereShield");

    // Copied into a local so the closures use the scale recorded by BeginSphereShield.
    var originalScale = _sphereShieldOriginalScale;

    var param = new Hashtable();
    param["name"] = "endSphereShield";
    param["from"] = 0.0f;
    param["to"] = 1.0f;
    // Scale is the original times (1 - t): at t = 0.5 the shield is half size, and it reaches zero
    // at t = 1. The easeInElastic curve shapes how t moves over the 0.6 seconds.
    param["onupdate"] = new Action<float>(t => _sphereShield.transform.localScale = originalScale * (1.0f - t));
    // Only on completion is the effect deactivated, its scale restored and the field cleared.
    // Calling EndSphereShield again before then stops this tween by name and restarts the shrink
    // from full scale.
    param["oncomplete"] = new Action(() =>
    {
      DeactivateEffect(_sphereShield);
      _sphereShield.transform.localScale = originalScale;
      _sphereShield = null;
      // The destroy burst is placed at the hip's position when the shrink finishes.
      this.ActivateEffectOneShot(Parameter.Player_SphereShieldDestroy, Owner.Hip.position);
    });
    param["time"] = 0.6f;
    param["easetype"] = iTween.EaseType.easeInElastic;
    iTween.ValueTo(_sphereShield.gameObject, param);
  }

  /// <summary>
  /// スフィアシールドの被ダメージ演出を行う
  /// </summary>
  public void DamageSphereShield()
  {
    if (!IsSphereShieldUnfolded)
    {
      return;
    }

    // The shake moves and scales the child named Transform and leaves the shield's own transform,
    // which EndSphereShield scales, untouched.
    var shieldTrans = _sphereShield.transform.Find("Transform");

    var param = new Hashtable();
    param["from"] = 0.0f;
    param["to"] = 1.0f;
    param["onupdate"] = new Action<float>(t =>
    {
      // Each update picks a new random offset inside a sphere of radius 0.15.
      shieldTrans.localPosition = UnityEngine.Random.onUnitSphere * UnityEngine.Random.value * 0.15f;
      // Scale dips and recovers: 1.0 at t = 0, about 0.95 at t = 0.5, and 1.0 again at t = 1.
      shieldTrans.localScale = Vector3.one * (0.95f + (0.050000012f * (1.0f - Mathf.Sin(Mathf.PI * t))));
    });
    param["time"] = 0.15f;
    param["easetype"] = iTween.EaseType.linear;
    // This tween has no name, so StopByName in EndSphereShield does not stop it.
    iTween.ValueTo(_sphereShield.gameObject, param);
  }

  /// <summary>
  /// ウルトスキル発動時のオーラエフェクトを再生する
  /// </summary>
  /// <param name="type"></param>
  public void UltimateSkillAuraEffect(AURA_EFFECT_TYPE type)
  {
    // Types other than A, B and C play nothing.
    switch (type)
    {
      case AURA_EFFECT_TYPE.A:
        ActivateEffectOneShot(Parameter.UltimateSkill_Aura_A);
        break;
      case AURA_EFFECT_TYPE.B:
        ActivateEffectOneShot(Parameter.UltimateSkill_Aura_B);
        break;
      case AURA_EFFECT_TYPE.C:
        ActivateEffectOneShot(Parameter.UltimateSkill_Aura_C);
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// Only levels 1 and 2 are accepted; any other level throws before an effect is activated. The
  /// effect faces along direction.
  /// </summary>
  public void UltimateSkillBladeEffect(int effectLevel, Vector3 position, Vector3 direction)
  {
    string effectPath = null;

    switch (effectLevel)
    {
      case 1:
        effectPath = Parameter.UltimateSkill_Blade_Level1;
        break;
      case 2:
        effectPath = Parameter.UltimateSkill_Blade_Level2;
        break;
      default:
        throw new InvalidOperationException();
    }

    var effect = ActivateEffect(effectPath, position);
    effect.transform.rotation = Quaternion.LookRotation(direction);
  }

  public void UltimateSkillLanceEffect(int effectLevel)
  {
    string effectPath = null;

    switch (effectLevel)
    {
      case 1:
        effectPath = Parameter.UltimateSkill_Lance_Level1;
        break;
      case 2:
        effectPath = Parameter.UltimateSkill_Lance_Level2;
        break;
      default:
        throw new InvalidOperationException();
    }

    // Activated without a position argument and turned to face the owner's facing.
    var effect = ActivateEffect(effectPath);
    effect.transform.rotation = Owner.CacheTrans.rotation;
  }

  public void UltimateSkillHammerEffect(int effectLevel)
  {
    string effectPath = null;

    switch (effectLevel)
    {
      case 1:
        effectPath = Parameter.UltimateSkill_Hammer_Level1;
        break;
      case 2:
        effectPath = Parameter.UltimateSkill_Hammer_Level2;
        break;
      default:
        throw new InvalidOperationException();
    }

    var effect = ActivateEffect(effectPath);
    effect.transform.rotation = Owner.CacheTrans.rotation;
  }

  public void UltimateSkillGloveEffect(int effectLevel, Vector3 position)
  {
    string effectPath = null;

    switch (effectLevel)
    {
      case 1:
        effectPath = Parameter.UltimateSkill_Glove_Level1;
        break;
      case 2:
        effectPath = Parameter.UltimateSkill_Glove_Level2;
        break;
      default:
        throw new InvalidOperationException();
    }

    // Placed at position but oriented by the owner's rotation, because no direction is passed in.
    var effect = ActivateEffect(effectPath, position);
    effect.transform.rotation = Owner.CacheTrans.rotation;
  }

  public YieldInstruction UltimateSkillRodEffect(int effectLevel, Vector3 position)
  {
    switch (effectLevel)
    {
      case 1:
        // The one-shot's YieldInstruction is returned so a coroutine can yield on it; any other
        // level throws.
        return ActivateEffectOneShot(Parameter.UltimateSkill_Rod_Level1, position);
      case 2:
        return ActivateEffectOneShot(Parameter.UltimateSkill_Rod_Level2, position);
      default:
        throw new InvalidOperationException();
    }
  }

  public YieldInstruction UltimateSkillMagicEffect(int effectLevel, Vector3 position)
  {
    switch (effectLevel)
    {
      case 1:
        return ActivateEffectOneShot(Parameter.UltimateSkill_Magic_Level1, position);
      case 2:
        return ActivateEffectOneShot(Parameter.UltimateSkill_Magic_Level2, position);
      default:
        throw new InvalidOperationException();
    }
  }

  /// <summary>
  /// Three healing levels map to three paths; any other enum value throws.
  /// </summary>
  public YieldInstruction UltimateSkillHealingEffect(HEALING_EFFECT_LEVEL effectLevel)
  {
      switch (effectLevel)
      {
      case HEALING_EFFECT_LEVEL.ONE:
          return ActivateEffectOneShot(Parameter.UltimateSkill_Healing_Level1);

      case HEALING_EFFECT_LEVEL.TWO:
          return ActivateEffectOneShot(Parameter.UltimateSkill_Healing_Level2);

      case HEALING_EFFECT_LEVEL.THREE:
          return ActivateEffectOneShot(Parameter.UltimateSkill_Healing_Level3);

      default:
          throw new InvalidOperationException();
      }
  }

  public YieldInstruction UltimateSkillHealingEffect(float healingPercent)
  {
      // For example, 30 percent becomes TWO and plays the level 2 healing effect.
      return this.UltimateSkillHealingEffect(GetHealingEffectLevel(healingPercent));
  }

  /// <summary>
  /// Three bumper levels map to three paths; any other value throws.
  /// </summary>
  public YieldInstruction UltimateSkillBumperEffect(BUMPER_EFFECT_LEVEL effectLevel, Vector3 position)
  {
    switch (effectLevel)
    {
      case BUMPER_EFFECT_LEVEL.ONE:
        return ActivateEffectOneShot(Parameter.UltimateSkill_Bumper_Level1, position);
      case BUMPER_EFFECT_LEVEL.TWO:
        return ActivateEffectOneShot(Parameter.UltimateSkill_Bumper_Level2, position);
      case BUMPER_EFFECT_LEVEL.THREE:
        return ActivateEffectOneShot(Parameter.UltimateSkill_Bumper_Level3, position);
      default:
        throw new InvalidOperationException();
    }
  }

  /// <summary>
  /// ミチルの・ランス・ビートル用
  /// </summary>
  public EffectSession LanceTrail { get; private set; }

  public void BladeAttackEffect(Vector3 position)
  {
    string effectPath;

    // Any effect level other than 2 or 3, including 0 and 1, plays level 1.
    switch (Owner.Parameter.WeaponParam.EffectLevel)
    {
      default: effectPath = Parameter.Player_BladeAttack_Level1; break;
      case 2: effectPath = Parameter.Player_BladeAttack_Level2; break;
      case 3: effectPath = Parameter.Player_BladeAttack_Level3; break;
    }

    ActivateEffectOneShot(effectPath, position);
  }

  public void GloveAttackEffect(Vector3 position)
  {
    string effectPath;

    switch (Owner.Parameter.WeaponParam.EffectLevel)
    {
      default: effectPath = Parameter.Player_GloveAttack_Level1; break;
      case 2: effectPath = Parameter.Player_GloveAttack_Level2; break;
      case 3: effectPath = Parameter.Player_GloveAttack_Level3; break;
    }

    ActivateEffectOneShot(effectPath, position);
    // Each glove attack also plays its hit and hit-text effects at the same spot.
    ActivateEffectOneShot(Parameter.Player_GloveHit, position);
    ActivateEffectOneShot(Parameter.Player_GloveHitMoji, position);
  }

  public void HammerAttackEffect(Vector3 position)
  {
    string effectPath;

    // The hammer level comes from rarity rather than EffectLevel: S and SS take level 2, LE takes
    // level 3, and any other rarity takes level 1. Its hit effect plays separately through
    // HammerHitEffect.
    switch (Owner.Parameter.WeaponParam.Rarity)
    {
      default: effectPath = Parameter.Player_HammerAttack_Level1; break;
      case RARITY_TYPE.S:
      case RARITY_TYPE.SS: effectPath = Parameter.Player_HammerAttack_Level2; break;
      case RARITY_TYPE.LE: effectPath = Parameter.Player_HammerAttack_Level3; break;
    }

    ActivateEffectOneShot(effectPath, position);
    ActivateEffectOneShot(Parameter.Player_HammerHitMoji, position);
  }

  public void HammerHitEffect(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.Player_HammerHit, position);
  }

  public void RodEffect(int effectLevel)
  {
    // The instance is not a one-shot, so it is refreshed, turned to face the owner's facing, and
    // scheduled on the owner for deactivation after its longest duration.
    var effect = ActivateEffect(Parameter.Player_Rod_Level1, false);
    effect.RefreshParticles();
    effect.transform.rotation = Owner.CacheTrans.rotation;
    AIUtil.InvokeAfterSeconds(Owner, () => DeactivateEffect(effect), effect.GetMaxDuration());
  }

  public EffectBase ActivateBladeBulletEffect(Vector3 position)
  {
    // The bullet is returned live after its SlingSkillBullet component is cleared; nothing here
    // deactivates it.
    var effect = ActivateEffect(Parameter.SlingSkill_BladeBullet, position, false);
    effect.GetComponent<SlingSkillBullet>().Clear();
    return effect;
  }

  public void BladeBulletExplosionEffect(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.SlingSkill_BladeBulletExplosion, position);
  }

  public void BladeBulletSmallExplosionEffect(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.SlingSkill_BladeBulletSmallExplosion, position);
  }

  public EffectBase SticklyBombSticking()
  {
    // Activated with no position and returned as is.
    var effect = ActivateEffect(Parameter.SlingSkill_StickyBombSticking, false);
    return effect;
  }

  public void StickyBombExplosion(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.SlingSkill_StickyBombExplosion, position);
  }

  public void StickyBombMisfire(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.SlingSkill_StickyBombMisfire, position);
  }

  public EffectBase ActivateGloveBulletEffect(Vector3 position)
  {
    var effect = ActivateEffect(Parameter.SlingSkill_GloveBullet, position, false);
    effect.GetComponent<SlingSkillBullet>().Clear();
    return effect;
  }

  public void GloveBulletExplosionEffect(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.SlingSkill_GloveBulletExplosion, position);
  }

  public EffectBase ActivateRodDamageBulletEffect(Vector3 position)
  {
    var effect = ActivateEffect(Parameter.SlingSkill_RodDamageBullet, position, false);
    effect.GetComponent<SlingSkillBullet>().Clear();
    return effect;
  }

  public EffectBase ActivateRodRecoveryBulletEffect(Vector3 position)
  {
    var effect = ActivateEffect(Parameter.SlingSkill_RodRecoveryBullet, position, false);
    return effect;
  }

  public void RodBulletDamageEffect(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.SlingSkill_RodBulletDamage, position);
  }

  public void RodBulletRecoveryEffect(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.SlingSkill_RodBulletRecovery, position);
  }

  public void RodBulletMisfireEffect(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.SlingSkill_RodBulletMisfire, position);
  }

  public void RubberHit(Vector3 position)
  {
    ActivateEffectOneShot(Parameter.Player_RubberHit, position);
  }

  public void ContinueRecovery()
  {
    ActivateEffectOneShot(Parameter.CONTINUE_RECOVER);
  }

  public void BeginRunEffects()
  {
    // Begin does nothing on a running session, but EffectInstance still holds the live instance,
    // so the retarget works either way. The trail follows the hip and the dust follows the owner's
    // transform.
    RunTrail.Begin();
    RunTrail.EffectInstance.GetComponent<Chaser>().ChangeTarget(Owner.Hip);
    RunningDust.Begin();
    RunningDust.EffectInstance.GetComponent<Chaser>().ChangeTarget(Owner.CacheTrans);
  }

  public void EndRunEffects()
  {
    // End does nothing on a session that is not running, so this needs no prior check.
    RunTrail.End();
    RunningDust.End();
  }

  //--------------------------------------------------
  // private :

  EffectBase _sphereShield;
  Vector3 _sphereShieldOriginalScale;
  
}

/// <summary>
/// 継続エフェクトの開始と終了を管理する
/// </summary>
public class EffectSession
{
  /// <summary>
  /// A session holds one path and at most one live instance, and it starts idle.
  /// </summary>
  public EffectSession(Logic_Character_Effect effect, string effectPath)
  {
    Effect = effect;
    EffectPath = effectPath;
    EffectInstance = null;
  }

  /// <summary>
  /// エフェクト制御
  /// </summary>
  public Logic_Character_Effect Effect { get; private set; }

  /// <summary>
  /// エフェクトのプレハブパス
  /// </summary>
  public string EffectPath { get; private set; }

  /// <summary>
  /// 再生中のエフェクト
  /// </summary>
  public EffectBase EffectInstance { get; private set; }

  /// <summary>
  /// 再生中かどうか
  /// </summary>
  public bool IsRunning { get { return EffectInstance != null; } }

  /// <summary>
  /// エフェクトを開始する
  /// </summary>
  public bool Begin()
  {
    // A second Begin while running returns false and keeps the existing instance, so copies of the
    // effect never stack.
    if (IsRunning)
    {
      return false;
    }

    EffectInstance = Effect.ActivateEffect(EffectPath, false);
    return true;
  }

  /// <summary>
  /// エフェクトを終了する
  /// </summary>
  public bool End()
  {
    if (!IsRunning)
    {
      return false;
    }

    // The instance is deactivated through the owning controller and then forgotten, which makes
    // IsRunning false and allows Begin again.
    Effect.DeactivateEffect(EffectInstance);
    EffectInstance = null;
    return true;
  }
}
