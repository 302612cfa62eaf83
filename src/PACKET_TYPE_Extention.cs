/*
 * Maps each PACKET_TYPE to the model class used to deserialize its payload. CoopManager's receive
 * handler calls GetModelType on every packet that is not a heartbeat before queueing it. A type
 * with no case falls back to Coop_Model_Base, and so do the types mapped to it explicitly, so
 * those packets are built as the base class only.
 */
using System;

internal static class PACKET_TYPE_Extention
{
  public static Type GetModelType(this PACKET_TYPE type)
  {
    // A new packet model also needs a case here. Without one, the default branch builds a base
    // object, and a handler's `as` cast to the specific model, like ProcessPacket's cast to
    // Coop_Model_OperationPacket, yields null.
    switch (type)
    {
      // REGISTER is read as the base class, so only the header fields come through: sender,
      // receiver, destination, type, turn and sequence.
      case PACKET_TYPE.REGISTER:
        return typeof (Coop_Model_Base);
      // ACK adds just its integer ack value on top of the header.
      case PACKET_TYPE.ACK:
        return typeof (Coop_Model_ACK);
      case PACKET_TYPE.BATTLE_CHANGE:
        return typeof (Coop_Model_BattleChange);
      case PACKET_TYPE.PLAYER_SELECT:
        return typeof (Coop_Model_Select);
      case PACKET_TYPE.ULTIMATE_SKILL_START:
        return typeof (Coop_Model_UltimateSkillStart);
      case PACKET_TYPE.ULTIMATE_SKILL_END:
        return typeof (Coop_Model_UltimateSkillEnd);
      case PACKET_TYPE.SLING_SKILL_START:
        return typeof (Coop_Model_SlingSkillStart);
      case PACKET_TYPE.SLING_SKILL_SHOOT:
        return typeof (Coop_Model_SlingSkillShoot);
      case PACKET_TYPE.SLING_SKILL_END:
        return typeof (Coop_Model_SlingSkillEnd);
      case PACKET_TYPE.PLAYER_CHANGE:
        return typeof (Coop_Model_ChangePlayer);
      case PACKET_TYPE.INIT:
        return typeof (Coop_Model_Init);
      // Position updates carry world position, rotation and the sender's frame count.
      case PACKET_TYPE.CHARACTER_POSITION:
        return typeof (Coop_Model_Position);
      case PACKET_TYPE.PLAYER_RUBBER_STATE:
        return typeof (Coop_Model_PlayerRubberState);
      case PACKET_TYPE.PLAYER_ADD_COOP_POINTS:
        return typeof (Coop_Model_PlayerAddCoopPoints);
      case PACKET_TYPE.SLIME_CHARGE:
        return typeof (Coop_Model_SlimeCharge);
      case PACKET_TYPE.SLIME_ATTACK:
        return typeof (Coop_Model_SlimeAttack);
      case PACKET_TYPE.DAMAGE_BY_ATTACK_POWER:
        return typeof (Coop_Model_DamageByAttackPower);
      case PACKET_TYPE.DAMAGE_BY_ATTACK_NUMBER:
        return typeof (Coop_Model_DamageByAttackNumber);
      case PACKET_TYPE.PERCENT_DAMAGE:
        return typeof (Coop_Model_PercentDamage);
      case PACKET_TYPE.RECOVER:
        return typeof (Coop_Model_Recover);
      case PACKET_TYPE.DIRECT_DAMAGE:
        return typeof (Coop_Model_DirectDamage);
      case PACKET_TYPE.SYNC_TRANSFORM:
        return typeof (Coop_Model_SyncTransform);
      case PACKET_TYPE.PLAYER_START_ATTACK:
        return typeof (Coop_Model_PlayerStartAttack);
      case PACKET_TYPE.PLAYER_START_COMBOLINK:
        return typeof (Coop_Model_PlayerStartComboLink);
      case PACKET_TYPE.PLAYER_START_RUNNING_REBOUND:
        return typeof (Coop_Model_PlayerStartRunningRebound);
      case PACKET_TYPE.PLAYER_START_KNOCK_BACK_REBOUND:
        return typeof (Coop_Model_PlayerStartKnockBackRebound);
      // Plain sync points map to Coop_Model_SyncPoint itself, while BATTLE_CHANGE, PLAYER_CHANGE,
      // SYNC_STATUS and CONTINUE map to its subclasses.
      case PACKET_TYPE.SYNC_POINT:
        return typeof (Coop_Model_SyncPoint);
      case PACKET_TYPE.CHARACTER_STATE:
        return typeof (Coop_Model_CharacterState);
      case PACKET_TYPE.FINISH_TURN:
        return typeof (Coop_Model_FinishTurn);
      case PACKET_TYPE.SYNC_STATUS:
        return typeof (Coop_Model_Status);
      case PACKET_TYPE.BULL_SKILL_ATTACK:
        return typeof (Coop_Model_BullSkillAttack);
      case PACKET_TYPE.PLANT_SKILL_ATTACK:
        return typeof (Coop_Model_PlantSkillAttack);
      case PACKET_TYPE.PLANT_SPIT_UP:
        return typeof (Coop_Model_PlantSpitUp);
      // Both the begin and end of the all-sling skill use the base class; during that skill
      // CoopManager.CurrentNetworkMode reports INTERCOMMUNICATION.
      case PACKET_TYPE.ALL_SLING_SKILL_BEGIN:
        return typeof (Coop_Model_Base);
      case PACKET_TYPE.ALL_SLING_SKILL_END:
        return typeof (Coop_Model_Base);
      case PACKET_TYPE.MUSHROOM_JUMP_ATTACK:
        return typeof (Coop_Model_MushroomJumpAttack);
      case PACKET_TYPE.MUSHROOM_SCATTER_ATTACK:
        return typeof (Coop_Model_MushroomScatterAttack);
      case PACKET_TYPE.MUSHROOM_EXPLOSION_ATTACK:
        return typeof (Coop_Model_MushroomExplosionAttack);
      case PACKET_TYPE.FROG_JUMP_ATTACK:
        return typeof (Coop_Model_FrogJumpAttack);
      case PACKET_TYPE.FROG_BUBBLE_ATTACK:
        return typeof (Coop_Model_FrogBubbleAttack);
      case PACKET_TYPE.FROG_TONGUE_ATTACK_WARNING:
        return typeof (Coop_Model_FrogTongueAttackWarning);
      case PACKET_TYPE.GIMMICK_DAMAGE:
        return typeof (Coop_Model_GimmickDamage);
      case PACKET_TYPE.GIMMICK_KILL:
        return typeof (Coop_Model_GimmickKill);
      case PACKET_TYPE.MINI_DRAGON_CHARGE_MOVE:
          return typeof(Coop_Model_MiniDragonChargeMove);
      case PACKET_TYPE.MINI_DRAGON_CHARGE_ATTACK:
          return typeof(Coop_Model_MiniDragonChargeAttack);
      case PACKET_TYPE.MINI_DRAGON_TAIL_ATTACK:
          return typeof(Coop_Model_MiniDragonTailAttack);
      case PACKET_TYPE.GOLEM_CHARGE_ATTACK:
          return typeof(Coop_Model_GolemChargeAttack);
      case PACKET_TYPE.GOLEM_CHARGE_MOVE:
          return typeof(Coop_Model_GolemChargeMove);
      case PACKET_TYPE.GOLEM_SMASH_WAIT:
          return typeof(Coop_Model_GolemSmashWait);
      case PACKET_TYPE.DRAGON_FIRE_BALL:
        return typeof(Coop_Model_DragonFireBall);
      case PACKET_TYPE.DRAGON_METEOR:
        return typeof(Coop_Model_DragonMeteor);
      case PACKET_TYPE.DRAGON_TAIL_ATTACK:
        return typeof(Coop_Model_DragonTailAttack);
      case PACKET_TYPE.DRAGON_FLYING_DOWN:
        return typeof(Coop_Model_DragonFlyingDown);
      case PACKET_TYPE.POSION:
        return typeof (Coop_Model_Poison);
      case PACKET_TYPE.CONTINUE:
        return typeof (Coop_Model_Continue);
      // Coop_Model_PlayerEmote is an operation packet, so ProcessPacket can hold one back while
      // its time is ahead of the battle's turn time.
      case PACKET_TYPE.EMOTION:
        return typeof (Coop_Model_PlayerEmote);

      case PACKET_TYPE.UNDEAD_KNIGHT_CHARGE:
        return typeof(Coop_Model_UndeadKnightCharge);
      case PACKET_TYPE.UNDEAD_KNIGHT_ATTACK:
        return typeof(Coop_Model_UndeadKnightAttack);
      case PACKET_TYPE.PLAYER_ADD_SKILL_POINTS:
        return typeof(Coop_Model_PlayerAddSkillPoints);

      // Unmapped codes fall back to the base class rather than throwing, so they still reach the
      // queue and are routed by destination id.
      default:
        return typeof (Coop_Model_Base);
    }
  }
}
