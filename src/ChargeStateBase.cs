/*
 * Charge state: on entry the owner turns toward TargetPoint over 0.3 seconds, then moves straight
 * for the distance to it. A collision ends the move. An enemy character is passed to the
 * subclass's Attack; anything else knocks the owner back, then resets its state and finishes the
 * turn. Reaching the end of the move, or 15 seconds in the state, also returns to WAIT and
 * finishes the turn.
 */
using System.Linq;
using UnityEngine;

public abstract class ChargeStateBase : StateWithSession, IKnockBackObserver, IComponentInterface
{
	public float MoveSpeed = 15f;

	private const float timeouttime = 15f; // 突進のタイムアウト時間

	private Vector3? _targetPoint;
	private bool _moving;

	private float timer;

	public Vector3? TargetPoint
	{
		get { return _targetPoint; }
		set { _targetPoint = value; }
	}

	/// <summary>
	/// Without a target point the turn ends at once, with the state operation's State left at its
	/// default value.
	/// </summary>
	public override void OnEnter()
	{
		base.OnEnter();
		timer = 0;
		Owner.CollisionDetector.ClearCache();
		if (!_targetPoint.HasValue)
		{
			Debug.LogWarning("ChargeAttackState has no target point!", this);
			Owner.Operator.ExecuteOperations(
				new CharacterStateOperation(),
				new FinishTurnOperation());
			return;
		}
		StartMovingToPoint(_targetPoint.Value);
		Owner.CollisionDetector.ClearCache();
		// Add cached collisions to detect TAP-ATK-TAP
		int layerMask = 1 << Layers.GetLayer("StageObject") | 1 << Layers.GetLayer("Wall");
		foreach (var item in StageObjectUtils.GameObjectsIntersectsWith(Owner.GetSphere(), layerMask)) {
			if (item == this.Owner.gameObject) {
				continue;
			}
			var collidingStageObject = item.GetComponent<StageObjectBase>();
			if (collidingStageObject && collidingStageObject.PlayerType != this.Owner.PlayerType) {
				continue;
			}
			Owner.CollisionDetector.MarkObjectAsTouched(item.gameObject);
		}
	}

	/// <summary>
	/// Clears the target, so each entry needs a new TargetPoint.
	/// </summary>
	public override void OnExit()
	{
		_targetPoint = null;
		_moving = false;
		Owner.CollisionDetector.ClearCache();
		base.OnExit();
	}

	public void OnCharacterCollisionEnter(CharacterCollisionInfo collisionInfo)
	{
		_moving = false;
		Owner.StopRigidbody();
		Owner.FreezeRigidbody();

		var hitCharacter = Owner.CollisionDetector.LastHitCharacter;
		if (hitCharacter && hitCharacter.PlayerType != Owner.PlayerType) {
			Owner.CacheTrans.LookAt(hitCharacter.CacheTrans);
			Attack(hitCharacter);
		} else {
			// Knock-back runs along the first contact normal, and the turn ends only after that
			// coroutine completes.
			var coroutine = StageObjectUtils.StartKnockBack(Owner, collisionInfo.Contacts.First().normal, 1f, 0.4f);
			InvokeAfterCoroutineWithinSession(coroutine, () => Owner.Operator.ExecuteOperations(
							new CharacterStateOperation(),
							new FinishTurnOperation()));
		}
	}

	void Update()
	{
		timer += Time.deltaTime;
		// The timeout counts from OnEnter, including the initial turn toward the target.
		if( timer >= timeouttime ) {
			Owner.State.Change( Logic_Character_State.STATE.WAIT );
			Owner.Operator.ExecuteOperations( new FinishTurnOperation() );
		}
		if (_moving && !Owner.Move.UpdateMove()) {
			_moving = false;
			Owner.State.Change( Logic_Character_State.STATE.WAIT );
			Owner.Operator.ExecuteOperations( new FinishTurnOperation() );
		}
	}

	protected abstract void Attack(CharacterBase target);

	/// <summary>
	/// The move distance is measured after turning, from the owner's position at that moment.
	/// </summary>
	private void StartMovingToPoint(Vector3 point) {
		var coroutine = Owner.RotateTo(
						Quaternion.LookRotation(point - Owner.CacheTrans.position),
						0.3f);
		InvokeAfterCoroutineWithinSession(coroutine, () => {
			float distance = (point - Owner.CacheTrans.position).magnitude;
			Owner.Move.StartMove(MoveSpeed, distance);
			_moving = true;
		});

	}
}
