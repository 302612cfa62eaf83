/*
 * Data objects for character commands handed to an Operator. SyncTransformOperation,
 * DirectDamageOperation and ToBePosionStatusOperation apply themselves in Execute by casting the
 * operator to CharacterOperator and acting on its Owner. The other classes carry fields that
 * CharacterOperator.ExecuteOperation reads.
 */
using UnityEngine;

public class SyncTransformOperation : Operation
{
	public Vector3 Position;
	public Quaternion Rotation;

	public SyncTransformOperation()
	{
	}

	/// <summary>
	/// Captures world position and rotation at construction; later moves of t are not reflected.
	/// </summary>
	public SyncTransformOperation( Transform t )
	{
		Position = t.position;
		Rotation = t.rotation;
	}

	/// <summary>
	/// Sets the owner's cached transform to the captured values; opr must be a CharacterOperator or
	/// the cast throws.
	/// </summary>
	public override void Execute( Operator opr )
	{
		CharacterBase owner = ( ( CharacterOperator )opr ).Owner;
		owner.CacheTrans.position = Position;
		owner.CacheTrans.rotation = Rotation;
	}
}

public class DamageByAttackNumberOperation : Operation
{
	public CharacterBase Attacker;
	public int AttackNumber;
	public Vector3 AttackDirection;
	public int RandomSeed;
	public DAMAGE_FLAGS DamageFlags;
	public KnockBackParameter KnockBackParameter;

	public DamageByAttackNumberOperation()
	{
	}
}

public class DamageByAttackPowerOperation : Operation
{
	public CharacterBase Attacker;
	public int AttackPower;
	public Vector3 AttackDirection;
	public int RandomSeed;
	public DAMAGE_FLAGS DamageFlags;
	public KnockBackParameter KnockBackParameter;

	public DamageByAttackPowerOperation()
	{
	}
}

public class PercentDamageOperation : Operation
{
	public float percent;
	public DAMAGE_FLAGS damage_flags;

	public PercentDamageOperation()
	{
	}
}

public class RecoverOperation : Operation
{
	public int RecieverId;
	public int RecoverValue;
	public bool ShowNumber;

	public RecoverOperation()
	{
	}
}

public class DirectDamageOperation : Operation
{
	public CharacterBase Attacker;
	public int Damage;
	public int ComboDamage;	// Comboによる追加ダメージ分
	public int RandomSeed;
	public DAMAGE_FLAGS DamageFlags;
	public KnockBackParameter KnockBackParameter;

	public DirectDamageOperation()
	{
	}

	/// <summary>
	/// A knock-back parameter, when given, is stored on the owner's damage state before the damage
	/// call; if the owner has no such state, it is dropped.
	/// </summary>
	public override void Execute( Operator opr )
	{
		CharacterBase owner = ( ( CharacterOperator )opr ).Owner;
		if( KnockBackParameter != null ) {
			var state = owner.ComponentCache.GetComponent( typeof( ICharacterDamageState ), false ) as ICharacterDamageState;
			if( state != null ) {
				state.KnockBackParameter = KnockBackParameter;
			}

		}
		owner.Status.DirectDamage( Damage, RandomSeed, DamageFlags, ComboDamage );
	}

	public override string ToString()
	{
		// Appends the damage amount in parentheses to the base text.
		return string.Format( "{0} ({1})", base.ToString(), Damage );
	}
}

public class HitEffectOperation : Operation
{
	public CharacterBase Attacker;
	public string EffectPath;

	public HitEffectOperation()
	{
	}
}

public class CharacterStateOperation : Operation
{
	public Logic_Character_State.STATE State;

	public CharacterStateOperation()
	{
	}
}

public class FinishTurnOperation : Operation
{
	public FinishTurnOperation()
	{
	}
}

public class ToBePosionStatusOperation : Operation
{
	/// <summary>
	/// Cast to POISON_DAMAGE_TYPE when applied.
	/// </summary>
	public int type;
	public float damage;
	public int turn_count;

	public ToBePosionStatusOperation()
	{
	}
	/// <summary>
	/// Always starts a fresh poisoning and does not add to a poison already running, unlike
	/// CharacterOperator's handling; does nothing when the owner has no PoisonStatus.
	/// </summary>
	public override void Execute( Operator opr )
	{
		CharacterBase owner = ( ( CharacterOperator )opr ).Owner;
		var poison = owner.ComponentCache.GetComponent<PoisonStatus>( false );
		if( poison == null ) {
			return;
		}
		//毒状態にする
		poison.MakePoisoned( (POISON_DAMAGE_TYPE)type, damage, turn_count );
	}
}
