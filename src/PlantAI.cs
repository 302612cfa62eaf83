/*
 * Decides the plant's turn. If the plant already holds prey, it orders a skill attack aimed at
 * that prey, which State_Plant_SkillAttack turns into a spit-up. Otherwise it finds the nearest
 * suitable character inside the fan area and orders a skill attack with that target and a flag
 * saying whether it is within range 7. An operation is issued even when no character is found.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// プラントAI
/// </summary>
public class PlantAI : MonoBehaviour, ICharacterAI
{
	private Plant _owner;
	
	public void Play()
	{
		// すでに獲物を確保していたら
		if(_owner.Status.EatingTarget)
		{
			// 吐
			_owner.Operator.ExecuteOperations(
			new Operation[]{
				new PlantSkillAttackOperation(){NearestTarget = _owner.Status.EatingTarget}
			});
		}
		// 獲物がいないなら
		else
		{
			// 自分の近いキャラを調べる
			var characters = UnityUtils.Components<CharacterBase>(UnityUtils.GameObjects<StageObjectBase>(AIUtil.StageObjectsIntersectsWith(_owner.FanArea)));
			var friends = StageObjectUtils.Friends<CharacterBase>(StageObjectUtils.Alive<CharacterBase>(characters));

			// Characters already eaten by a monster and inactive characters are skipped before
			// choosing the nearest one.
			var nearestOpponent = 
				friends
				.Where(chara => !chara.Status.IsEatenByMonster)
				.Where(chara => chara.gameObject.activeSelf)
				.OrderByDistanceFrom(_owner.CacheTrans.position)
				.FirstOrDefault();
			
			bool inRange = false;
			
			// A null target converts to false, so the range check is skipped and InRange stays
			// false.
			if(nearestOpponent && _owner.IsCharacterInRange(nearestOpponent, 7))
			{
				inRange = true;
			}

			// スキル攻撃を命令する
			_owner.Operator.ExecuteOperations(
			new Operation[]{
				new PlantSkillAttackOperation(){NearestTarget = nearestOpponent,InRange = inRange}
			});
		}
	}
	
	private void Awake()
	{
		_owner = UnityUtils.GetComponent<Plant>(this, true);
	}
}
