/*
 * Transfers damage computed from an attack power between DamageByAttackPowerOperation and a flat
 * network packet. The attacker is sent as an id and looked up again through StageObjectManager.I
 * on receipt, and flags travel as an int. The optional knock-back object is split into a presence
 * flag and three scalar fields. Apart from carrying AttackPower where the numbered-attack packet
 * carries an attack number, the layout and conversion steps are the same.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(DamageByAttackPowerOperation), typeof(Converter))]
public class Coop_Model_DamageByAttackPower : Coop_Model_OperationPacket
{
  public int ai;
  public int ap;
  public UnityEngine.Vector3 ad;
  public int rs;
  public int df;
  /// <summary>
  /// hkp gates kd, kbs and kdu, and ToOperation reads them only when it is true.
  /// </summary>
  public bool hkp;
  public UnityEngine.Vector3 kd;
  public float kbs;
  public float kdu;

  public Coop_Model_DamageByAttackPower()
    : base()
  {
    packet_type = PACKET_TYPE.DAMAGE_BY_ATTACK_POWER;
  }

  public int AttackerId
  {
    get
    {
      return ai;
    }
    set
    {
      ai = value;
    }
  }
  public int AttackPower
  {
    get
    {
      return ap;
    }
    set
    {
      ap = value;
    }
  }
  public UnityEngine.Vector3 AttackDirection
  {
    get
    {
      return ad;
    }
    set
    {
      ad = value;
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
  public int DamageFlags
  {
    get
    {
      return df;
    }
    set
    {
      df = value;
    }
  }
  public bool HasKnockBackParameter
  {
    get
    {
      return hkp;
    }
    set
    {
      hkp = value;
    }
  }
  public UnityEngine.Vector3 KnockBackDirection
  {
    get
    {
      return kd;
    }
    set
    {
      kd = value;
    }
  }
  public float KnockBackInitialSpeed
  {
    get
    {
      return kbs;
    }
    set
    {
      kbs = value;
    }
  }
  public float KnockBackDuration
  {
    get
    {
      return kdu;
    }
    set
    {
      kdu = value;
    }
  }

  public class Converter : IOperationPacketConverter
  {
    public Operation ToOperation(Coop_Model_OperationPacket packet)
    {
      Coop_Model_DamageByAttackPower damagePacket = (Coop_Model_DamageByAttackPower)packet;
      var operation = new DamageByAttackPowerOperation();
      // The id is turned back into a character object; the result for an id that no longer exists
      // is up to StageObjectManager.
      operation.Attacker = StageObjectManager.I.GetCharacter(damagePacket.AttackerId);
      operation.AttackPower = damagePacket.AttackPower;
      operation.AttackDirection = damagePacket.AttackDirection;
      operation.RandomSeed = damagePacket.RandomSeed;
      // Casting back from int does not check the value against the DAMAGE_FLAGS members.
      operation.DamageFlags = (DAMAGE_FLAGS)damagePacket.DamageFlags;
      // A knock-back object is built only when the flag is set, so the receiver sees null exactly
      // when the sender had none.
      if (damagePacket.HasKnockBackParameter)
      {
        operation.KnockBackParameter = new KnockBackParameter()
        {
          Direction = damagePacket.KnockBackDirection,
          InitialSpeed = damagePacket.KnockBackInitialSpeed,
          Duration = damagePacket.KnockBackDuration
        };
      }
      else
      {
        operation.KnockBackParameter = null;
      }
      return operation;
    }

    public Coop_Model_OperationPacket ToPacket(Operation operation)
    {
      var damageOperation = (DamageByAttackPowerOperation)operation;
      var packet = new Coop_Model_DamageByAttackPower();
      // Attacker has to be set before conversion, because its Id is read without a check.
      packet.AttackerId = damageOperation.Attacker.Id;
      packet.AttackPower = damageOperation.AttackPower;
      packet.AttackDirection = damageOperation.AttackDirection;
      packet.RandomSeed = damageOperation.RandomSeed;
      packet.DamageFlags = (int)damageOperation.DamageFlags;

      // Example: a knock-back with speed 5 and duration 0.3 sets hkp true and copies both numbers
      // plus the direction, while a null one only sets hkp false.
      if (damageOperation.KnockBackParameter != null)
      {
        packet.HasKnockBackParameter = true;
        packet.KnockBackDirection = damageOperation.KnockBackParameter.Direction;
        packet.KnockBackInitialSpeed = damageOperation.KnockBackParameter.InitialSpeed;
        packet.KnockBackDuration = damageOperation.KnockBackParameter.Duration;
      }
      else
      {
        packet.HasKnockBackParameter = false;
      }
      return packet;
    }
  }
}
