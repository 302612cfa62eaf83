/*
 * Tracks a poison effect on the character that shares this GameObject. MakePoisoned arms the
 * poison only when the owner is alive, not immune and not already poisoned. Each OnTurnStart then
 * deals one hit and counts down one turn. Writing the turn count or the immunity flag, and
 * enabling or disabling the component, all go through UpdatePoisonEffect, which shows the visual
 * effect only while poisoned and active. Awake must run first, because every path reads _owner.
 */
using System;
using UnityEngine;

public class PoisonStatus : MonoBehaviour, ITurnStartHandler, ICharacterStatusObserver, IComponentInterface
{
	private CharacterBase _owner;
	private int _poisonTurnCount;
	private Boolean _immuneToPoison;



	

	public POISON_DAMAGE_TYPE DamageType
	{
		get;
		private set;
	}

	public float Damage
	{
		get;
		set;
	}

	public Int32 PoisonTurnCount
	{
		get
		{
			return _poisonTurnCount;
		}

		set
		{
			this._poisonTurnCount = value;
			this.UpdatePoisonEffect();
		}
	}

	public Boolean IsImmuneToPoison
	{
		get
		{
			return _immuneToPoison;
		}
		set
		{
			_immuneToPoison = value;
			// Changing immunity either way wipes any remaining turns directly, so the effect
			// refresh is called by hand here.
			_poisonTurnCount = 0;
			this.UpdatePoisonEffect();
		}
	}

	public Boolean IsPoisoned
	{
		get
		{
			return (this.PoisonTurnCount >= 1);
		}
	}

	public void MakePoisoned(POISON_DAMAGE_TYPE damageType, float damage, Int32 turnCount)
	{
		if ( _owner.IsDead )
		{
			return;
		}

		if ( _immuneToPoison )
		{
			return;
		}

		// A poison already running is neither refreshed nor stacked; the new arguments are
		// dropped.
		if (this.IsPoisoned)
		{ 
		}
		else
		{
			this.DamageType = damageType;
			this.Damage = damage;
			this.PoisonTurnCount = turnCount;
		}
	}

	public void ClearPoison()
	{
		this.PoisonTurnCount = 0;
	}

	

	#region ITurnStartHandler Members

	public void OnTurnStart()
	{
		if (this.PoisonTurnCount >= 1)
		{
			const DAMAGE_FLAGS flags = DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE | DAMAGE_FLAGS.DONT_DIE | DAMAGE_FLAGS.NO_RANDOM;
			switch (this.DamageType)
			{
				case POISON_DAMAGE_TYPE.ABSOLUTE:
					_owner.Status.DirectDamage((int)Mathf.RoundToInt(Damage), flags);
					break;
				case POISON_DAMAGE_TYPE.PERCENT:
					_owner.Status.PercentDamage(Damage, flags);
					break;
			}
			// The decrement goes through the setter, so the effect ends on the same turn the count
			// reaches zero; turnCount 3 gives three hits.
			this.PoisonTurnCount--;
			_owner.Effect.PoisonDamageEffect();

			// If this hit left the owner dead, the character is parked in WAIT and its turn is
			// finished.
			if ( _owner.Status.IsDie )
			{
				_owner.State.Change(Logic_Character_State.STATE.WAIT);
				_owner.Operator.ExecuteOperations(new FinishTurnOperation());
			}
		}
	}

	#endregion

	#region ICharacterStatusObserver Members

	public void OnCharacterAttacked(CharacterBase attacker, int attackNumber) { }

	public void OnCharacterDamage(CharacterBase target, int damage) { }

	public void OnCharacterDie(CharacterBase target)
	{
		this.ClearPoison();
	}

	#endregion

	

	private void Awake()
	{
		_owner = base.GetComponent<CharacterBase>();
	}

	private void OnEnable()
	{
		UpdatePoisonEffect();
	}

	private void OnDisable()
	{
		UpdatePoisonEffect();
	}

	private void UpdatePoisonEffect()
	{
		var logicCharacterEffect = _owner.Effect;
		if (logicCharacterEffect != null)
		{
			// Inside OnDisable, activeInHierarchy is already false, so disabling always ends the
			// effect.
			if ( this.IsPoisoned && this.gameObject.activeInHierarchy )
				logicCharacterEffect.PoisonEffect.Begin();
			else
				logicCharacterEffect.PoisonEffect.End();
		}
	}



	
}
