/*
 * Rotates an object about its local z axis to follow the direction of a drag, easing toward the
 * target rotation each frame. Rotation is limited to a configurable band so that a drag and its
 * reverse give the same tilt. Touch handlers set the target only while enabled and only for deltas
 * at least threshold long. Init snaps back to the rotation captured in Start.
 */
using UnityEngine;

public class GouseiBottleRotator : MonoBehaviour
{
	[SerializeField]
	private float lerpPower = 1f;

	[SerializeField]
	private float minAngle = -90;

	[SerializeField]
	private float maxAngle = 90;

	[SerializeField]
	private float threshold = 10;

	private Quaternion targetRotation = Quaternion.identity;

	private Vector3 previousTouchPosition;

	//回転できる状態かどうか
	private bool enabled;


	private Quaternion initialRotation;

	private void Start()
	{
		initialRotation = transform.localRotation;
	}

	private void Update()
	{
		Quaternion nextRotation = Quaternion.Slerp(transform.localRotation, targetRotation, Time.deltaTime * lerpPower);

		// When Slerp yields NaN, the target is reset to identity and this frame's rotation is
		// skipped.
		if (float.IsNaN(nextRotation.x))
		{
			targetRotation = new Quaternion(0, 0, 0, 1);
		}
		else
		{
			transform.localRotation = nextRotation;
		}

	}

	public void Init()
	{
		targetRotation = initialRotation;
		// The rotation is applied at once rather than eased.
		transform.localRotation = targetRotation;
	}

	public void SetEnabale(bool enabled)
	{
		this.enabled = enabled;
	}

	public void OnTouchBegan(Vector3 inputPosition)
	{
		previousTouchPosition = inputPosition;
	}

	public void OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		if (enabled && deltaPosition.magnitude >= threshold)
		{
			SetRotation(inputPosition);
		}

		// The previous position updates even for ignored moves, so each direction uses only the
		// latest step.
		previousTouchPosition = inputPosition;
	}

	public void OnTouchReleased(Vector3 inputPosition)
	{
		// Freezing the target at the current rotation stops the easing where the object is on
		// release.
		targetRotation = transform.localRotation;
	}

	private void SetRotation(Vector3 inputPosition)
	{
		Vector3 direction = inputPosition - previousTouchPosition;
		// Vector3.Angle gives 0–180; negating it for rightward drags extends the range to
		// −180–180.
		float angle = Vector3.Angle(Vector3.up, direction);

		if (direction.x >= 0)
		{
			angle = angle * -1;
		}

		if (angle < minAngle || angle > maxAngle)
		{
			// Angles outside the band are turned by 180°. For example, dragging left-down (−1,−1)
			// gives 135, which exceeds 90 and becomes −45, while dragging left-up gives 45; both
			// lie on the same line.
			angle = angle - 180;
		}

		targetRotation = Quaternion.Euler(new Vector3(0, 0, angle));
	}
}
