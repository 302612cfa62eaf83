/*
 * Counts damage a monster takes against a budget and, at turn start, switches it into or out of
 * exhaustion. OnCharacterDamage drains the pool while the monster is not exhausted. OnTurnStart
 * marks it exhausted once the pool is at or below 0 and notifies IExhaustionHandler components.
 * The next turn start clears the state, refills the pool and notifies again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Logic_Monster_Exhaustion : Logic_Character_Base, ITurnChangeHandler, ICharacterStatusObserver, IComponentInterface
{
	/// <summary>
	/// MaxHP * 0.1
	/// </summary>
	public int DamageLimit { get; private set; }

	public int BonusDamage { get; private set; }

	public Monster Owner
	{
		get
		{
			return (Monster) base.Owner;
		}
	}

	public int DamagePool
	{
		get { return _damagePool; }
	}

	private int _damagePool;
	private bool _exhausted;

	public bool IsExhausted
	{
		get { return _exhausted; }
	}

	public override void Init(CharacterParameter characterParameter)
	{
		// Reads Status.MaxHP as it stands at this call: 250 max HP gives a limit of 25.
		DamageLimit = Mathf.RoundToInt(Owner.Status.MaxHP * 0.1f);
		FillDamagePool();
	}

	public void FillDamagePool()
	{
		_damagePool = DamageLimit;
	}

	/// <summary>
	/// Replacing the limit also refills the pool immediately.
	/// </summary>
	public void ChangeDamageLimit(int limit)
	{
		DamageLimit = limit;
		FillDamagePool();
	}

	/// <summary>
	/// ターン開始時に呼ばれる
	/// </summary>
	public IEnumerator OnTurnStart()
	{
		var handlers = Owner.Interfaces<IExhaustionHandler>();
		if (!_exhausted)
		{
			if (_damagePool <= 0)
			{
				// 疲労状態に入る
				_exhausted = true;
				foreach (var handler in handlers)
				{
					handler.OnCharacterExhausted(Owner);
				}
			}
		}
		else
		{
			// 疲労状態から回復する
			_exhausted = false;
			FillDamagePool();
			foreach (var handler in handlers)
			{
				handler.OnCharacterUnexhausted(Owner);
			}
		}
		
		yield break;
	}

	/// <summary>
	/// ターン終了時に呼ばれる
	/// </summary>
	public IEnumerator OnTurnEnd()
	{
		yield break;
	}

	public void OnCharacterAttacked(CharacterBase attacker, int attackNumber)
	{
	}

	public void OnCharacterDamage(CharacterBase target, int damage)
	{
		if (!_exhausted) {
			_damagePool -= damage;
		}
	}

	public void OnCharacterDie(CharacterBase target)
	{
	}
}
