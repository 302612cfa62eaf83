using UnityEngine;

public class PlayerSeeker : MonoBehaviour
{
	private Transform _transform;
	private float _yaw;
	private float _yawVelocity;

	public void ResetVelocity()
	{
		_yaw = GetAbsoluteAngle(_transform.forward);
		_yawVelocity = 0;
	}

	private static float GetAbsoluteAngle(Vector3 direction)
	{
		// Returns yaw in degrees, 0 to 360, clockwise from +Z; direction is flattened to the
		// horizontal plane and normalized so that pitch does not affect the yaw.
		direction = new Vector3(direction.x, 0, direction.z).normalized;
		var goingRight = Vector3.Dot(direction, Vector3.right) >= 0;
		var angle = Mathf.Acos(Vector3.Dot(direction, Vector3.forward)) * Mathf.Rad2Deg;
		return goingRight ? angle : 360 - angle;
	}

	void Awake()
	{
		_transform = transform;
	}

	void Update()
	{
		var player = Singleton<BattleManager>.I.CurrentCharacter as Player;
		if (player)
		{
			var targetYaw = GetAbsoluteAngle((player.CacheTrans.position - _transform.position).normalized);

			// shortpath
			if (Mathf.Abs(targetYaw - _yaw) > 180)
			{
				if (targetYaw < _yaw)
				{
					targetYaw += 360;
				}
				else
				{
					_yaw += 360;
				}
			}

			// Reaches the target in about 0.5 s and turns at no more than 180 degrees per second.
			_yaw = Mathf.SmoothDamp(_yaw, targetYaw, ref _yawVelocity, 0.5f, 180);
			// Keeps yaw below 360 after the shortest-path change.
			_yaw %= 360;

			_transform.rotation = Quaternion.Euler(0, _yaw, 0);
		}
	}
}
