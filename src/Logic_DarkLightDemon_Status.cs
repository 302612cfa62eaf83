/*
 * Tracks a one-turn exhausted flag, updated only at each turn start from the accumulated damage
 * bucket.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Logic_DarkLightDemon_Status : Logic_Monster_Status, ITurnChangeHandler
{
	const float EXHAUSTION_DAMAGE_THRESOLD = 500;
	const float EXHAUSTION_BONUS_DAMAGE = 9999f;
	float _damageBucket;
	bool _exhaused;

	public DarkLightDemon Owner
	{
		get { return (DarkLightDemon)base.Owner; }
	}
	
	public IEnumerator OnTurnStart()
	{
		// Example: with a bucket of 600 the demon becomes exhausted and the bucket resets to 0. At
		// the next turn start, with the bucket under 500, it recovers. Reaching 500 again while
		// exhausted keeps it exhausted.
		if (_damageBucket >= EXHAUSTION_DAMAGE_THRESOLD)
		{
			_exhaused = true;
			_damageBucket = 0;
		}
		else if (_exhaused)
		{
			_exhaused = false;
		}
		yield break;
	}

	public IEnumerator OnTurnEnd()
	{
		yield break;
	}
	
	public bool IsExhausted
	{
		get { return _exhaused; }
	}
}
