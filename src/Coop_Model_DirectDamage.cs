/*
 * Carries a direct damage hit between DirectDamageOperation and a network packet. Unlike the
 * attack-based damage packets, the flags are stored as DAMAGE_FLAGS and the knock-back parameter
 * is held in one field instead of being split into a flag and scalars. Only the attacker is
 * reduced to an id, which is resolved again through StageObjectManager.I on receipt.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(DirectDamageOperation), typeof(Converter))]
public class Coop_Model_DirectDamage : Coop_Model_OperationPacket
{
  public int atk;
  public int dm;
  public int cd;
  public int rs;
  public DAMAGE_FLAGS dmf;
  /// <summary>
  /// Holds the knock-back as it is given, null included; no presence flag goes with it.
  /// </summary>
  public KnockBackParameter kbp;

  public Coop_Model_DirectDamage()
    : base()
  {
    packet_type = PACKET_TYPE.DIRECT_DAMAGE;
  }

  public int Attacker
  {
    get
    {
      return atk;
    }
    set
    {
      atk = value;
    }
  }
  public int Damage
  {
    get
    {
      return dm;
    }
    set
    {
      dm = value;
    }
  }
  public int ComboDamage
  {
    get
    {
      return cd;
    }
    set
    {
      cd = value;
    }
  }
  public int RandomSeed
  {
    get
    {
      return rs;
    }
    set
    {
      rs = value;
    }
  }
  public DAMAGE_FLAGS DamageFlags
  {
    get
    {
      return dmf;
    }
    set
    {
      dmf = value;
    }
  }
  public KnockBackParameter KnockBackParameter
  {
    get
    {
      return kbp;
    }
    set
    {
      kbp = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      Coop_Model_DirectDamage directDamage = (Coop_Model_DirectDamage)packet;

      var damage = new DirectDamageOperation();
      // Resolves the attacker id to a character object; every other field is assigned across
      // unchanged.
      damage.Attacker = StageObjectManager.I.GetCharacter(directDamage.Attacker);
      damage.Damage = directDamage.Damage;
      damage.ComboDamage = directDamage.ComboDamage;
      damage.RandomSeed = directDamage.RandomSeed;
      damage.DamageFlags = directDamage.DamageFlags;
      damage.KnockBackParameter = directDamage.KnockBackParameter;
      return damage;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      DirectDamageOperation damage = (DirectDamageOperation)operation;
      
      var packet = new Coop_Model_DirectDamage();
      // Attacker must be non-null. The remaining fields are independent, so the order in which
      // they are assigned does not matter.
      packet.Attacker = damage.Attacker.Id;
      packet.Damage = damage.Damage;
      packet.ComboDamage = damage.ComboDamage;
      packet.DamageFlags = damage.DamageFlags;
      packet.RandomSeed = damage.RandomSeed;
      packet.KnockBackParameter = damage.KnockBackParameter;

      return packet;
    }
  }

}
