/*
 * Moves a camera toward a destination chosen by dragging, easing in Update and exposing the
 * resulting velocity. Touch handlers set the destination, and the camera follows it each frame at
 * lerpPower times deltaTime.
 */
using UnityEngine;

public class GouseiBottleCameraDolly : MonoBehaviour
{
	public Transform target;

	/// <summary>
	/// Units per second from the last frame's movement.
	/// </summary>
	public Vector3 velocity;

	[SerializeField]
	private float lerpPower = 1f;

	[SerializeField]
	private float threshold;

	private Vector3 positionToMove;

	private bool enabled;

	private void Start()
	{
		ResetPosition();
	}

	private void Update()
	{
		Vector3 prevPos = camera.transform.position;
		camera.transform.position = Vector3.Lerp(camera.transform.position, positionToMove, Time.deltaTime * lerpPower);
		// Dividing the frame's displacement by deltaTime gives units per second.
		velocity = (camera.transform.position - prevPos) / Time.deltaTime;
	}

	public void Init()
	{
		ResetPosition();
		// After Init, drags are ignored until SetEnabale(true).
		enabled = false;
	}

	public void SetEnabale(bool enabled)
	{
		this.enabled = enabled;
	}

	public void ResetPosition()
	{
		// Setting the destination to the current camera position leaves the camera where it is.
		positionToMove = camera.transform.position;
	}

	public void OnTouchBegan(Vector3 inputPosition)
	{
	}

	public void OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// Drags with a delta shorter than threshold, or drags while disabled, leave the
		// destination unchanged.
		if ((!enabled) || (deltaPosition.magnitude < threshold))
		{
			return;
		}

		SetTargetPositionInScreen(inputPosition);
	}

	public void OnTouchReleased(Vector3 inputPosition)
	{
		// On release the destination becomes this object's own position.
		positionToMove = transform.position;
	}

	private void SetTargetPositionInScreen(Vector3 position) {
		// When the target is behind the camera along z, the drag is ignored.
		float distance = target.position.z - camera.transform.position.z;

		if (distance < 0)
		{
			return;
		}

		// Converts the touch to an offset from screen centre in the range −0.5 to 0.5.
		Vector3 displayPer = new Vector3(position.x / Screen.width - 0.5f, position.y / Screen.height - 0.5f, 0);

		// The offset scales the field of view into an angle. For example, a touch at the right
		// edge (0.5) with fov 60 and aspect 1.5 gives 45°; at distance 10 the camera x becomes
		// target x minus 10, moving opposite the finger.
		Vector3 setPos = new Vector3(target.position.x - distance * Mathf.Tan(displayPer.x * camera.fieldOfView * camera.aspect * Mathf.Deg2Rad),
		                             target.position.y - distance * Mathf.Tan(displayPer.y * camera.fieldOfView * Mathf.Deg2Rad),
		                             camera.transform.position.z);

		positionToMove = setPos;
	}
}
