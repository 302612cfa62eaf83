/*
 * Transfers damage dealt by a numbered attack between DamageByAttackNumberOperation and a flat
 * network packet. The attacker travels as a character id and is resolved back to a character on
 * receipt. Damage flags travel as an int. The optional knock-back object is flattened into a
 * presence flag plus direction, initial speed and duration fields, so every field on the wire is a
 * primitive or a Vector3.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(DamageByAttackNumberOperation), typeof(Converter))]
public class Coop_Model_DamageByAttackNumber : Coop_Model_OperationPacket
{
  public int ai;
  public int an;
  public UnityEngine.Vector3 ad;
  public int rs;
  public int df;
  /// <summary>
  /// hnp decides whether kd, ks and kdu carry meaning; when ToPacket sets it false, those three
  /// stay at their defaults, the zero vector and 0f.
  /// </summary>
  public bool hnp;
  public UnityEngine.Vector3 kd;
  public float ks;
  public float kdu;

  public Coop_Model_DamageByAttackNumber()
    : base()
  {
    packet_type = PACKET_TYPE.DAMAGE_BY_ATTACK_NUMBER;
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
  public int AttackNumber
  {
    get
    {
      return an;
    }
    set
    {
      an = value;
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
      return hnp;
    }
    set
    {
      hnp = value;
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
      return ks;
    }
    set
    {
      ks = value;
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
      Coop_Model_DamageByAttackNumber damagePacket = (Coop_Model_DamageByAttackNumber)packet;
      var operation = new DamageByAttackNumberOperation();
      // Turns the sender's character id back into a character object; what comes back for an
      // unknown id is decided by StageObjectManager.
      operation.Attacker = StageObjectManager.I.GetCharacter(damagePacket.AttackerId);
      operation.AttackNumber = damagePacket.AttackNumber;
      operation.AttackDirection = damagePacket.AttackDirection;
      operation.RandomSeed = damagePacket.RandomSeed;
      // The int is cast back to DAMAGE_FLAGS without any range check, so any bit pattern passes
      // through unchanged.
      operation.DamageFlags = (DAMAGE_FLAGS)damagePacket.DamageFlags;
      // Rebuilds the knock-back object only when the flag is set; otherwise the stored direction,
      // speed and duration are ignored and the operation gets null.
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
      var damageOperation = (DamageByAttackNumberOperation)operation;
      var packet = new Coop_Model_DamageByAttackNumber();
      // Attacker must be non-null here, since only its Id goes on the wire.
      packet.AttackerId = damageOperation.Attacker.Id;
      packet.AttackNumber = damageOperation.AttackNumber;
      packet.AttackDirection = damageOperation.AttackDirection;
      packet.RandomSeed = damageOperation.RandomSeed;
      packet.DamageFlags = (int)damageOperation.DamageFlags;
      // Example: a null knock-back gives hnp false with kd, ks and kdu left untouched, and
      // ToOperation then restores null rather than a zero-speed knock-back.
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
