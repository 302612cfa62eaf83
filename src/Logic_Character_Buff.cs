/*
 * Holds a list of buffs for each buff type and sums the running ones on request. At each turn end
 * it counts every buff down one turn and drops those that have stopped running. The buff
 * dictionary is restorable and is created by Init, which must run before adding, clearing or
 * ending a turn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[RestorableClass]
public class Logic_Character_Buff : Logic_Character_Base, ITurnChangeHandler, IRestorationHandler, IComponentInterface
{
	[RestoreField("buffs")]
	protected Dictionary<BUFF_TYPE, List<Buff>> _buffs;

	public new Player Owner
	{
		get { return base.Owner as Player; }
	}

	public float GetBuffValue (BUFF_TYPE buffType)
	{
		// Before Init the dictionary is null, and this returns 0.
		return _buffs != null ? SumBuffValues(_buffs[buffType]) : 0f;
	}
	
	public void AddBuff (BUFF_TYPE buffType, Buff buff)
	{
		_buffs[buffType].Add(buff);
		Apply();
	}
	
	public void ClearBuff ()
	{
		foreach (var buffs in _buffs.Values)
			buffs.Clear();
		Apply();
	}
	
	public override void Init (CharacterParameter parameter)
	{
		_buffs = new Dictionary<BUFF_TYPE, List<Buff>>();
		
		// One empty list per enum value, so a lookup by any buff type finds a list.
		foreach (BUFF_TYPE buffType in Enum.GetValues(typeof(BUFF_TYPE))) {
			_buffs[buffType] = new List<Buff>();
		}
	}

	public void OnRestored ()
	{
		Apply ();
	}

	public System.Collections.IEnumerator OnTurnStart ()
	{
		yield break;
	}
	
	public System.Collections.IEnumerator OnTurnEnd ()
	{
		foreach (var buffs in _buffs.Values) {
			UpdateBuffList(buffs);
		}
		yield break;
	}
	
	private float SumBuffValues (List<Buff> list)
	{
		float sum = 0f;
		foreach (var buff in list) {
			sum += (buff.IsRunning) ? buff.BuffValue : 0f;
		}
		return sum;
	}
	
	private void UpdateBuffList (List<Buff> list)
	{
		// Iterates a copy so that removal is safe. For example, a buff with 1 turn drops to 0 and
		// is removed, while permanent buffs stay.
		foreach (var buff in list.ToArray()) {
			buff.Turns--;
			if (!buff.IsRunning) {
				list.Remove(buff);
				Apply();
			}
		}
	}
	
	private void Apply ()
	{
	}
}

[Serializable]
public class Buff
{
	private float _buffValue;
	private int _turns;
	private bool _permanent;
	
	public Buff ()
	{
	}
	
	public Buff (float buffValue, int turns, bool permanent)
	{
		this._buffValue = buffValue;
		this._turns = turns;
		this._permanent = permanent;
	}
	
	public float BuffValue {
		get { return _buffValue; }
		set { _buffValue = value; }
	}
	
	public int Turns {
		get { return _turns; }
		set { 
			_turns = value;

			if (_turns < 0)
				_turns = 0;
		}
	}
	
	public bool Permanent {
		get { return _permanent; }
		set { _permanent = value; }
	}
	
	public bool IsRunning {
		get { return (_permanent || (Turns >= 1)); }
	}
}
