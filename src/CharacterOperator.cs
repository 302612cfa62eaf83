/*
 * Applies operations to the character on the same GameObject. ExecuteOperation tests the operation
 * against each handled class in turn, calls the matching private handler and returns true; any
 * other type returns false. Owner is read in Awake, so the handlers that use it need Awake to have
 * run.
 */
using UnityEngine;

public class CharacterOperator : Operator
{
	public CharacterBase Owner;

	void Awake()
	{
		Owner = GetComponent<CharacterBase>();
	}

	protected override bool ExecuteOperation( Operation operation )
	{
		if( operation is DamageByAttackNumberOperation ) {
			DamageByAttackNumber( ( DamageByAttackNumberOperation )operation );
			return true;
		}
		if( operation is DamageByAttackPowerOperation ) {
			DamageByAttackPower( ( DamageByAttackPowerOperation )operation );
			return true;
		}
		if( operation is HitEffectOperation ) {
			HitEffect( ( HitEffectOperation )operation );
			return true;
		}
		if( operation is CharacterStateOperation ) {
			CharacterState( ( CharacterStateOperation )operation );
			return true;
		}
		if( operation is FinishTurnOperation ) {
			FinishTurn( ( FinishTurnOperation )operation );
			return true;
		}
		if( operation is RecoverOperation ) {
			Recover( ( RecoverOperation )operation );
			return true;
		}
		if( operation is PercentDamageOperation ) {
			PercentDamage( ( PercentDamageOperation )operation );
			return true;
		}
		if( operation is ToBePosionStatusOperation ) {
			ToBePoisonStatus( ( ToBePosionStatusOperation )operation );
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same knock-back step as DirectDamageOperation, then damage from an attack number with
	/// direction and seed.
	/// </summary>
	void DamageByAttackNumber( DamageByAttackNumberOperation operation )
	{
		if( operation.KnockBackParameter != null ) {
			var state = Owner.ComponentCache.GetComponent( typeof( ICharacterDamageState ), false ) as ICharacterDamageState;
			if( state != null ) {
				state.KnockBackParameter = operation.KnockBackParameter;
			}

		}
		Owner.Status.Damage( operation.Attacker, operation.AttackNumber, operation.AttackDirection, operation.RandomSeed, operation.DamageFlags );
	}

	void DamageByAttackPower( DamageByAttackPowerOperation operation )
	{
		if( operation.KnockBackParameter != null ) {
			var state = Owner.ComponentCache.GetComponent( typeof( ICharacterDamageState ), false ) as ICharacterDamageState;
			if( state != null ) {
				state.KnockBackParameter = operation.KnockBackParameter;
			}

		}
		Owner.Status.DamageWithAttack( operation.Attacker, operation.AttackPower, operation.AttackDirection, operation.RandomSeed, operation.DamageFlags );
	}

	/// <summary>
	/// Heals the character looked up by RecieverId, which need not be Owner.
	/// </summary>
	void Recover( RecoverOperation operation )
	{
		CharacterBase receiver = StageObjectManager.I.GetCharacter( operation.RecieverId );
		receiver.Status.Recover( operation.RecoverValue, operation.ShowNumber );

	}

	void PercentDamage( PercentDamageOperation operation )
	{
		Owner.Status.PercentDamage( operation.percent, operation.damage_flags );
	}

	void CharacterState( CharacterStateOperation operation )
	{
		Owner.State.Change( operation.State );
	}

	/// <summary>
	/// Switches the battle to TURN_END only from another state, so repeated finish operations in
	/// one turn cause a single change.
	/// </summary>
	void FinishTurn( FinishTurnOperation operation )
	{
		if( BattleManager.I.State.CurrentStateNo != BATTLE_STATE.TURN_END ) {
			BattleManager.I.ChangeState( BATTLE_STATE.TURN_END );
		}
	}

	/// <summary>
	/// The effect belongs to the attacker but plays at the owner's position.
	/// </summary>
	void HitEffect( HitEffectOperation operation )
	{
		operation.Attacker.Effect.ActivateEffectOneShot( operation.EffectPath, Owner.CacheTrans.position );
	}

	/// <summary>
	/// Stacks onto an active poison: when turns remain, the new turns are added, and the damage is
	/// raised only if it is higher and of the same type; otherwise a fresh poisoning starts. For
	/// example, 2 turns at damage 5 of type A plus 3 turns at damage 8 of type A gives 5 turns at
	/// 8; with type B it gives 5 turns at 5.
	/// </summary>
	void ToBePoisonStatus( ToBePosionStatusOperation operation )
	{
		var poison = Owner.ComponentCache.GetComponent<PoisonStatus>( false );
		if( poison == null ) {
			return;
		}
		if( poison.PoisonTurnCount != 0 ) {
			poison.PoisonTurnCount += operation.turn_count;
			if( poison.Damage < operation.damage && poison.DamageType == (POISON_DAMAGE_TYPE)operation.type ) {
				poison.Damage = operation.damage;
			}
		} else {
			poison.MakePoisoned( (POISON_DAMAGE_TYPE)operation.type, operation.damage, operation.turn_count );
		}
	}
}
