/*
 * Runs a two-jump attack as a coroutine. It takes the nearest opponent if no Target was set, and
 * finishes the turn at once if there is none. It faces the target and throws the first jump at it.
 * The landing damages alive, active characters that overlap the owner's sphere and pass Friends(),
 * and squashes players. A second jump then goes to a placeable grid point, after which the turn
 * finishes. Subclasses supply AttackNumber and the rotate, jump and drop hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class State_Character_JumpAttack : State<CharacterBase>
{
	public CharacterBase Target { get; set; }
	protected abstract int AttackNumber { get; }
	protected virtual float SecondJumpMinRange { get { return 0f; } }

	/// <summary>
	/// The cast throws unless the owner implements IJumpAttacker.
	/// </summary>
	public IJumpAttacker JumpAttacker { get { return (IJumpAttacker)Owner; } }
	
	protected virtual AITargettingParameter AITargettingParameter { get { return AITargettingParameter.Default; } }

	public override void OnEnter()
	{
		base.OnEnter();
		Owner.StopRigidbody();
		Owner.FreezeRigidbody();
		StartCoroutine(OnEnterImpl());
	}

	public override void OnExit()
	{
		Owner.UnfreezeRigidbody();
		base.OnExit();
	}

	private IEnumerator OnEnterImpl()
	{
		try
		{
			if(!Target)
				Target = Owner.NearestOpponent();

			if (!Target)
			{
				Owner.State.Change(Logic_Character_State.STATE.WAIT);
				Owner.Operator.ExecuteOperations(new FinishTurnOperation());
				yield break;
			}

			OnRotate();
			
			yield return Owner.LookAtPoint(Target.CacheTrans.position, 0.2f);

			// The handler is subscribed before the throw and removed in finally when the iterator
			// completes or is disposed.
			JumpAttacker.FirstJumpAttack.Drop += FirstDrop;
			try
			{
				// The throw starts immediately; OnJump(1) fires after SpringTime, and yielding the
				// throw waits for it to finish.
				var throwing = JumpAttacker.FirstJumpAttack.ThrowAt(Target.CacheTrans.position);
				yield return new WaitForSeconds(JumpAttacker.FirstJumpAttack.SpringTime);
				OnJump(1);
				yield return throwing;
			}
			finally
			{
				JumpAttacker.FirstJumpAttack.Drop -= FirstDrop;
			}

			var secondJumpTarget = Vector3.zero;
			// The points are sorted nearest first from the owner's position.
			var points = AIUtil.GridPointsSpherePlacable(Singleton<Stage>.I, 1f, Owner.Radius, 0f)
				.OrderByDistanceFrom(Owner.CacheTrans.position)
				.ToArray();

			var pointsInRange = points
				.Where(p => (p - Owner.CacheTrans.position).sqrMagnitude >= SecondJumpMinRange * SecondJumpMinRange);

			// Chooses the nearest point at least SecondJumpMinRange away, which is any point at
			// the default of 0. Otherwise it chooses the farthest point, or Vector3.zero when
			// there are none.
			if (pointsInRange.Any())
				secondJumpTarget = pointsInRange.First();
			else
				secondJumpTarget = points.LastOrDefault();

			yield return Owner.LookAtPoint(secondJumpTarget, 0.2f);

			JumpAttacker.SecondJumpAttack.Drop += SecondDrop;
			try
			{
				var throwing = JumpAttacker.SecondJumpAttack.ThrowAt(secondJumpTarget);
				OnJump(2);
				yield return throwing;
			}
			finally
			{
				JumpAttacker.SecondJumpAttack.Drop -= SecondDrop;
			}

			Owner.State.Change(Logic_Character_State.STATE.WAIT);
			Owner.Operator.ExecuteOperations(new FinishTurnOperation());
		}
		finally
		{
			// Cleared on every exit path, so the next entry chooses a target afresh unless one is
			// assigned.
			this.Target = null;
		}
	}

	protected virtual void OnRotate()
	{
	}

	protected virtual void OnJump(int nth)
	{
	}

	protected virtual void OnDrop(int nth)
	{
	}

	private void FirstDrop(object sender, EventArgs e)
	{
		var targets = Owner.GetSphere().StageObjectsIntersectsWith()
			.GameObjects()
			.Where(go => go.activeInHierarchy)
			.Components<CharacterBase>()
			.Alive()
			.Friends();

		// Each hit target gets the next consecutive seed.
		var randomSeed = Owner.GetRandomSeed();
		foreach (var target in targets)
		{
			// The damage is computed with DRY_RUN, then applied through the target's own operator.
			var damage = target.Status.Damage(Owner, AttackNumber, DAMAGE_FLAGS.DRY_RUN);
			target.Operator.ExecuteOperations(new DirectDamageOperation
			{
				Attacker = Owner,
				Damage = damage,
				DamageFlags = DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE,
				RandomSeed = randomSeed++,
				KnockBackParameter = new KnockBackParameter(),
			});

			var player = target as Player;
			if (player)
			{
				player.Squash(true);
			}
		}

		OnDrop(1);
	}

	private void SecondDrop(object sender, EventArgs e)
	{
		OnDrop(2);
	}
}
