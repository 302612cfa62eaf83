/*
 * Moves a character in a straight dash. StartMove or InitMove records the start point, forward
 * direction, speed and target distance. UpdateMove is then called repeatedly: it adds up the
 * distance actually travelled, sets the rigidbody velocity and decays the speed until the target
 * is reached or the speed falls too low. A run effect stays attached while the character moves.
 */
using UnityEngine;

public class Logic_Character_Move : Logic_Character_Base {
	public const float MinSpeed = 0.3f;

	/// <summary>
	/// iTween.PointOnPath samples this curve at the travelled fraction. The x value is the share of
	/// speed removed on each update: small early in the move and larger near the end.
	/// </summary>
	private static readonly Vector3[] _deaccelerationPath = new [] {
		new Vector3(0.01f, 0, 0),
		new Vector3(0.02f, 0, 0),
		new Vector3(0.03f, 0, 0),
		new Vector3(0.18f, 0, 0),
		new Vector3(0.42f, 0, 0),
	};

	private EffectBase _runEffect;

	private Vector3 _moveDir;
	private Vector3? _lastPosition;
	private float _currentSpeed;
	private float _targetDistance;
	private float _totalDistance;

	public Vector3 MoveDir {
		get { return _moveDir; }
		set { _moveDir = value; }
	}

	public float CurrentSpeed {
		get { return _currentSpeed; }
		set { _currentSpeed = value; }
	}

	public float TargetDistance {
		get { return _targetDistance; }
		set { _targetDistance = value; }
	}

	public Vector3 PreviousOrCurrentPosition {
		get {
			return PreviousPosition != null ? (Vector3) PreviousPosition : transform.position;
		}
	}

	public Vector3? PreviousPosition {
		get { return _lastPosition; }
	}

	public Vector3 InitialPosition { get; private set; }

	public float TotalDistance {
		get { return _totalDistance; }
	}

	public override void Init(CharacterParameter parameter) {
	}

	public void StartMove(float speed, float targetDistance) {
		InitialPosition = Owner.CacheTrans.position;
		_moveDir = Owner.CacheTrans.forward;

		_currentSpeed = speed;
		_targetDistance = targetDistance;
		_lastPosition = null;
		_totalDistance = 0;
	}

	public void StoreMove() {
		InitialPosition = Owner.CacheTrans.position;
	}

	/// <summary> 移動は継続中か </summary>
	public bool UpdateMove() {
		if (_lastPosition != null) {
			_totalDistance += (Owner.CacheTrans.position - (Vector3) _lastPosition).magnitude;
		}
		_lastPosition = Owner.CacheTrans.position;

		// Floor turns any speed below 1 into 0, so for example 0.9 counts as stopped. A target
		// distance of 0 ends the move here, before the division below.
		if (_totalDistance >= _targetDistance || Mathf.Floor(_currentSpeed) <= MinSpeed) {
			EndRunEffect();
			return false;
		}

		var ratio = Mathf.Clamp01(_totalDistance / _targetDistance);
		Owner.CacheRigidbody.velocity = _moveDir * _currentSpeed;
		// The velocity above uses the speed before this decay. At ratio 0, x is near 0.01, so a
		// speed of 25 becomes about 24.75.
		_currentSpeed -= (_currentSpeed * iTween.PointOnPath(_deaccelerationPath, ratio).x);

		BeginRunEffect();

		return true;
	}
	
	public void InitMove(float power, float speed = 25.0f)
	{
		_moveDir = Owner.CacheTrans.forward;
		// Power scales both values: with power 2 and the default speed, the speed is 50 and the
		// target distance is twice the owner's Range.
		StartMove(speed * power, Owner.Parameter.Range * power);
	}
	
	/// <summary> 移動は継続中か </summary>
	public bool ActMove()
	{
		return UpdateMove();
	}
	
	void BeginRunEffect() {
		if (_runEffect == null && Owner.Effect.RunEffect != null) {
			_runEffect = Owner.Effect.ActivateEffect(Owner.Effect.RunEffect, Owner.CacheTrans.position, false);
			_runEffect.CacheTrans.parent = Owner.CacheTrans;
		}
	}
	
	void EndRunEffect() {
		if (_runEffect) {
			_runEffect.Stop();
			_runEffect = null;
		}
	}
}
