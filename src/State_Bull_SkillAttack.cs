/*
 * Runs the bull's charge attack as a coroutine. A target point must be set through SetTargetPoint
 * before entry; without one the bull returns to wait and ends the turn. The charge sphere-casts
 * along the bull's ray for living friendly characters and then moves to the target, damaging each
 * one as the distance traveled reaches it. If the bull ends up overlapping a stage object, it
 * charges again to the nearest placeable grid point. It then turns toward a random heading between
 * the two farthest field corners, goes back to wait and ends the turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class State_Bull_SkillAttack : State_Monster_SkillAttack
{
	private const float MOVE_SPEED = 40.0f;
	private const float ROTATION_TIME = 0.3f;
	private const float SECOND_MOVE_SPEED = 10.0f;
	private const float RADIUS_MARGIN = 0.25f;

	private Transform[] _fieldCorners;

	private Vector3 _leftCorner, _rightCorner;

	/// <summary>
	/// Null until SetTargetPoint is called; OnExit clears it, so every entry needs a fresh point.
	/// </summary>
	private Vector3? _targetPoint;

	public Bull Owner { get { return (Bull)base.Owner; } }

	private Vector3 LeftLimitVectorOrigin
	{
		// Point beside the bull, offset left by radius plus margin. For example, a radius of 1
		// gives 1.25 units.
		get { return Owner.CacheTrans.position + -Owner.CacheTrans.right * (Owner.Radius + RADIUS_MARGIN); }
	}

	private Vector3 RightLimitVectorOrigin
	{
		get { return Owner.CacheTrans.position + Owner.CacheTrans.right * (Owner.Radius + RADIUS_MARGIN); }
	}

	public override void OnEnter()
	{
		if (_targetPoint == null)
		{
			Debug.LogWarning("State_Bull_SkillAttack OnEnter has no target point!", this);
			Owner.State.Change(Logic_Character_State.STATE.WAIT);
			Owner.Operator.ExecuteOperations(new FinishTurnOperation());
			return;
		}

		MainLogic();
	}

	public override void OnExit()
	{
		_targetPoint = null;
	}

	private void Start()
	{
		
	}

	public override void MainLogic()
	{
		StartCoroutine(Run());
	}

	private void Awake()
	{
		_fieldCorners = AIUtil.FindFieldCorners();
	}


	public void SetTargetPoint(Vector3 targetPoint)
	{
		_targetPoint = targetPoint;
	}

	private IEnumerator Run()
	{
		Owner.Sound.AttackSE();

		var ownerPos = Owner.CacheTrans.position;
		var ray = Owner.GetRay();
		// Casting with the bull's radius covers its body width. Each distance is the target's
		// offset projected onto the ray, and targets are sorted nearest first.
		var charaData = Physics.SphereCastAll(ray, Owner.Radius)
			.Select(hit => new
			{
				hit,
				chara = hit.collider.GetComponent<CharacterBase>()
			})
			.Where(a => a.chara != null)
			.Where(a => a.chara != Owner)
			.Where(a => a.chara.PlayerType == PLAYER_TYPE.FRIEND)
			.Where(a => !a.chara.Status.IsDie)
			.Select(a => new { a, charaFromOwner = a.chara.CacheTrans.position - ownerPos})
			.Select(a => new { a, distance = Vector3.Dot(ray.direction, a.charaFromOwner) })
			.OrderBy(a => a.distance)
			.Select(a => new
			{
				distance = a.distance,
				character = a.a.a.chara
			})
			.ToArray();

		Owner.Animation.BeginRun();

		Vector3 destination;
		float distance, duration;
		var bulletRadius = Owner.Radius;
		// Hit tolerance is twice the radius; for example, a radius of 1 gives a margin of 2.
		var margin = bulletRadius * 2;
		var time = Time.time;
		destination = _targetPoint.Value;
		Owner.MoveTo(destination, MOVE_SPEED, out distance, out duration);
		while (Time.time - time < duration)
		{
			// 最後に移動した距離に当てられたキャラがいたら攻撃
			var distanceTraveled = (Owner.CacheTrans.position - ownerPos).magnitude;
			// A target is hit once traveled distance plus margin reaches its ray distance. A
			// target within the margin of the charge's end is also hit once the bull is itself
			// that close to the end. Example: with a radius of 1, a target at 10 is hit when the
			// bull has traveled 8.
			var chara = charaData.FirstOrDefault(c => distanceTraveled + margin >= c.distance ||
									(c.distance >= distance - margin && distanceTraveled >= distance - margin));
			if (chara != null)
			{
				// 攻撃
				var damage = chara.character.Status.Damage(Owner, 0, DAMAGE_FLAGS.DRY_RUN);
				var hitEffect = Owner.CreateDirectDamageOperation(chara.character, damage, 3, 0.8f, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE);
				var effect = Owner.Effect.CreateHitEffectParameter();
				chara.character.Operator.ExecuteOperations(hitEffect, effect);
				Owner.Sound.CollideSE();

				// Drops the first remaining entry after a hit, so at most one target is struck per
				// frame.
				charaData = charaData.Skip(1).ToArray();
			}

			yield return null;
		}

		Owner.Animation.EndRun();
		Owner.Effect.Collide();
		Owner.Sound.CollideSE();

		// Tests whether the bull's sphere overlaps any stage object other than itself.
		if (StageObjectUtils.StageObjectsIntersectsWith(Owner.GetSphere())
			.Where(obj => obj != Owner)
			.Any())
		{
			Owner.Animation.BeginRun();
			// 移動可能位置があれば2度目の特攻
			var nextPoint = AIUtil.GridPointsSpherePlacable(Singleton<Stage>.I, 1, Owner.Radius, 0)
				.Select(point => new { point, sqrDistance = (point - destination).sqrMagnitude })
				.OrderBy(a => a.sqrDistance)
				.Select(a => a.point)
				.FirstOrDefault();

			yield return	// 前を向いてから突っ込む
				Owner.LookAtPoint(nextPoint, ROTATION_TIME);
			yield return	// 第二突撃開始
				Owner.MoveTo(nextPoint, SECOND_MOVE_SPEED);

			Owner.Animation.EndRun();
		}

		// 遠い2つの角の間へ向き直る
		var corners = _fieldCorners
			.Select(corner => new { corner, fromOwner = corner.position - Owner.CacheTrans.position })
			.Select(a => new { a, sqrDistance = a.fromOwner.sqrMagnitude })
			.OrderByDescending(a => a.sqrDistance)
			.Select(a => new
			{
				abs = a.a.corner.position,
				fromOwner = a.a.fromOwner
			})
			.Take(2)
			.ToArray();

		// Direction halfway between the two farthest corners as seen from the bull.
		var middle = Vector3.Slerp(corners[0].fromOwner.normalized, corners[1].fromOwner.normalized, 0.5f);
		// In Unity's left-handed coordinates, a non-negative upward cross component means the
		// middle lies clockwise from corner 0 seen from above, so corner 0 is on the left.
		var isFirstLeft = Vector3.Dot(Vector3.Cross(corners[0].fromOwner, middle), Vector3.up) >= 0;
		if (!isFirstLeft)
		{
			var temp = corners[0];
			corners[0] = corners[1];
			corners[1] = temp;
		}

		_leftCorner = corners[0].abs;
		_rightCorner = corners[1].abs;

		var leftDirection = (_leftCorner - LeftLimitVectorOrigin).normalized;
		var rightDirection = (_rightCorner - RightLimitVectorOrigin).normalized;
		// Blends at random between the lines from the two side origins to the corners, keeping the
		// heading between the far corners.
		var direction = Vector3.Slerp(leftDirection, rightDirection, UnityEngine.Random.value);
		var rotation = Quaternion.LookRotation(direction);
		yield return Owner.RotateTo(rotation, ROTATION_TIME);

		Owner.State.Change(Logic_Character_State.STATE.WAIT);
		Owner.Operator.ExecuteOperations(new FinishTurnOperation());
	}
}
