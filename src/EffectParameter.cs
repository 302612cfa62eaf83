/*
 * A ScriptableObject asset that stores effect path strings grouped by use: common combo and status
 * effects, buff and debuff levels, player weapon effects, one group per enemy kind, item drops,
 * sling skills and ultimate skills. The values are set in the asset, not in code, and each is a
 * string of the kind EffectPlayer.PlayEffect takes as its effect path. Only the treasure box drop
 * path is fixed in code.
 */
using UnityEngine;

public class EffectParameter : ScriptableObject
{
    // GtFNgpX.
    public string TreasureBox_Drop_BasePath
    {
        // Unlike the fields below, this value is fixed in code, so editing the asset cannot change
        // it; it ends with an underscore, so it is a prefix, not a complete path.
        get
        {
            return "Effects/TreasureBoxs/TreasureBoxEffect_";
        }
    }

    // Ë¾Ý[^.
    // EffectPathTable.xlsæŸ...
    public string EmotionBalloon;
    /// <summary>
    /// Unity serializes each public string field under its field name, so renaming a field, even to
    /// change only its spelling or letter case, leaves the value already set in existing assets
    /// unread.
    /// </summary>
    public string Common_ComboLinkLabel;
    public string Common_DamageNumbers;
    public string Common_ComboDamageEffect;
    public string Common_ComboNumbers;
    public string Common_ComboTrail;
    public string Common_ComboInheritedEffect;
    public string Common_Weakness;
    public string Common_Poison;
    public string Common_PoisonDamage;
    public string Common_FireDamage;

    /// <summary>
    /// Each buff and debuff strength has its own field, Level1 and Level2, rather than an array
    /// entry, so code that picks a strength must map it to a field by name, and a third level needs
    /// a new field.
    /// </summary>
    public string Common_AttackBuff_Level1;
    public string Common_AttackBuff_Level2;
    public string Common_AttackDebuff_Level1;
    public string Common_AttackDebuff_Level2;
    public string Common_DefenseBuff_Level1;
    public string Common_DefenseBuff_Level2;
    public string Common_DefenseDebuff_Level1;
    public string Common_DefenseDebuff_Level2;
    public string Common_SpeedBuff_Level1;
    public string Common_SpeedBuff_Level2;
    public string Common_SpeedDebuff_Level1;
    public string Common_SpeedDebuff_Level2;

    /// <summary>
    /// Player fields cover general movement, shield and death effects; weapon-specific effects
    /// follow in one group per weapon.
    /// </summary>
    public string Player_Die;
    public string PLayer_Run;
    public string Player_RunTrail;
    public string Player_AttackWaitingDust;
    public string Player_RunningDust;
    public string Player_SphereShield;
    public string Player_SphereShieldDestroy;
    public string Player_Squash;
    public string Player_Unsquash;
    public string Player_WeaponTrail;

    /// <summary>
    /// The blade, glove and hammer groups share one layout: three attack levels, a hit effect and a
    /// hit text effect, so a change to one layout usually applies to all three.
    /// </summary>
    public string Player_BladeAttack_Level1;
    public string Player_BladeAttack_Level2;
    public string Player_BladeAttack_Level3;
    public string Player_BladeHit;
    public string Player_BladeHitMoji;

    public string Player_GloveAttack_Level1;
    public string Player_GloveAttack_Level2;
    public string Player_GloveAttack_Level3;
    public string Player_GloveHit;
    public string Player_GloveHitMoji;

    public string Player_HammerAttack_Level1;
    public string Player_HammerAttack_Level2;
    public string Player_HammerAttack_Level3;
    public string Player_HammerHit;
    public string Player_HammerHitMoji;

    /// <summary>
    /// Lance effects use numbered run and hit pairs plus a charge effect instead of the Level
    /// suffix, so code written for the LevelN naming does not fit this group.
    /// </summary>
    public string Player_Lance_Run1;
    public string Player_Lance_Run2;
    public string Player_Lance_Run3;
    public string Player_Lance_Hit1;
    public string Player_Lance_Hit2;
    public string Player_Lance_Hit3;
    public string Player_LanceCharge;
    
    public string Player_Rod_Level1;
    public string Player_Rod_Level2;
    public string Player_Rod_Level3;

    public string Player_RubberHit;

    public string Player_ComboLinkFloor;        // Player_Le{
    public string Player_ComboLinkHand;         // Player_Lnh

    /// <summary>
    /// From here on there is one group per enemy kind. Each group lists only the effects that kind
    /// uses, so the groups differ in their members and cannot stand in for one another.
    /// </summary>
    public string Bull_Hit;
    public string Bull_Run;
    public string Bull_Idle1;
    public string Bull_Idle2;
    public string Bull_Idle3;
    public string Bull_Idle_Run;
    public string Bull_Collide;

    public string Slime_Hit;
    public string Slime_Die;
    public string Slime_Run;
    public string Slime_Idle;
    /// <summary>
    /// The slime idle effect has one field per color variant next to the plain Slime_Idle, so a new
    /// variant needs both a field and an asset value.
    /// </summary>
    public string Slime_Idle_Gold;
    public string Slime_Idle_Silver;
    public string Slime_Idle_Red;
    public string Slime_Idle_Orange;
    public string Slime_Idle_Yellow;
    public string Slime_Idle_Poison;

    public string Skelton_Hit;
    public string Skelton_Gost;
    public string Skelton_Run;

    public string UndeadKnight_Ressurect;
    public string UndeadKnight_Die;
    public string UndeadKnight_AttackMoji;
    public string UndeadKnight_CoreBreak;

    public string Human_Hit;
    public string Human_Die;

    public string Golem_Idle;
    public string Golem_IdleMoji;
    public string Golem_StoneAttackWait;
    public string Golem_Exhausted;
    public string Golem_AttackWaitMoji;

    /// <summary>
    /// The stone fields form a sub-group of the golem for its thrown stone, from swing through
    /// destruction.
    /// </summary>
    public string Golem_Stone_Swing;
    public string Golem_Stone_Attack;
    public string Golem_Stone_Disappear;
    public string Golem_Stone_Destroy;
    public string Golem_Stone_Indigator;

    public string Golem_Jump;
    public string Golem_DropMoji;
    public string Golem_DestructionLevel1;
    public string Golem_DestructionLevel2;

    public string Golem_Core;
    public string Golem_Attack;
    public string Golem_Die;

    public string Mushroom_Hit;
    public string Mushroom_Swing;
    public string Mushroom_Idle;
    public string Mushroom_Idle_Moji;
    public string Mushroom_JumpWait;
    public string Mushroom_JumpMoji;
    public string Mushroom_DropMoji;
    public string Mushroom_SmallMushroomExplosion;
    public string Mushroom_Anger;
    public string Mushroom_AngerMoji;

    public string Frog_Idle_Moji;
    public string Frog_Sleeping_Moji;
    public string Frog_Jump_Moji;
    public string Frog_SleepingBubble;
    public string Frog_Drop;
    public string Frog_Damage;
    public string Frog_Bomb_Bubble;
    public string Frog_Poison_Bubble;
    public string Frog_BubbleBurst;
    public string Frog_SleepingBubbleBurst;
    public string Frog_WakeUp_Moji;
    public string Frog_Recover;
    public string Frog_Die;

    public string MiniDragon_Idle;
    public string MiniDragon_Charge;
    public string MiniDragon_ChargeTrail;
    public string MiniDragon_BreathWait;
    public string MiniDragon_Breath;
    public string MiniDragon_TailAttackTrail;
    public string MiniDragon_Damage;
    public string MiniDragon_Die;

    public string Plant_Idle;
    public string Plant_MouthIdle;
    public string Plant_Wither;
    public string Plant_EatMoji;
    public string Plant_EatingMoji;
    public string Plant_SpitUpMoji;

    /// <summary>
    /// Drop effects have one field per item kind; the treasure box variant path is built from the
    /// fixed prefix above instead.
    /// </summary>
    public string TreasureBox_Trail;
    public string Coin_Drop;
    public string Bone_Drop;
    public string DarkStone_Drop;
    public string Metal_Drop;
    public string Stone_Drop;
    public string Wood_Drop;
    public string Orb_Drop;
    public string Ingot_Drop;

    public string PhaseForward;

    /// <summary>
    /// Sling skill fields hold the shared trajectory and impact markers, then bullets, explosions,
    /// misfires and pulling effects per weapon.
    /// </summary>
    public string SlingSkill_TrajectoryPoint;
    public string SlingSkill_ImpactPoint;
    public string SlingSkill_BladeBullet;
    public string SlingSkill_BladeBulletExplosion;
    public string SlingSkill_BladeBulletSmallExplosion;
    public string SlingSkill_BladePulling;
    public string SlingSkill_StickyBombSticking;
    public string SlingSkill_StickyBombExplosion;
    public string SlingSkill_StickyBombMisfire;
    public string SlingSkill_GloveBullet;
    public string SlingSkill_GloveBulletExplosion;
    public string SlingSkill_LanceTipParticles;
    public string SlingSkill_LanceHandParticles;
    public string SlingSkill_LanceHandParticles_Loop;
    public string SlingSkill_RodDamageBullet;
    public string SlingSkill_RodRecoveryBullet;
    public string SlingSkill_RodBulletDamage;
    public string SlingSkill_RodBulletMisfire;
    public string SlingSkill_RodBulletRecovery;
    public string SlingSkill_RodPulling;

    /// <summary>
    /// The three aura fields, A to C, are not tied to a weapon.
    /// </summary>
    public string UltimateSkill_Aura_A;
    public string UltimateSkill_Aura_B;
    public string UltimateSkill_Aura_C;

    /// <summary>
    /// Ultimate skills differ in their number of levels: blade, lance, hammer, glove, rod and magic
    /// have two, while healing and bumper have three.
    /// </summary>
    public string UltimateSkill_Blade_Level1;
    public string UltimateSkill_Blade_Level2;
    public string UltimateSkill_Lance_Level1;
    public string UltimateSkill_Lance_Level2;
    public string UltimateSkill_Hammer_Level1;
    public string UltimateSkill_Hammer_Level2;
    public string UltimateSkill_Glove_Level1;
    public string UltimateSkill_Glove_Level2;
    public string UltimateSkill_Rod_Level1;
    public string UltimateSkill_Rod_Level2;
    public string UltimateSkill_Magic_Level1;
    public string UltimateSkill_Magic_Level2;
    public string UltimateSkill_Healing_Level1;
    public string UltimateSkill_Healing_Level2;
    public string UltimateSkill_Healing_Level3;
    public string UltimateSkill_Bumper_Level1;
    public string UltimateSkill_Bumper_Level2;
    public string UltimateSkill_Bumper_Level3;

    /// <summary>
    /// This field stands alone outside any group, and its upper-case name is its serialized key.
    /// </summary>
    public string CONTINUE_RECOVER;
}
