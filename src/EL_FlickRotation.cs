using UnityEngine;

/// <summary>
/// ドラッグで地球(このオブジェクト)を回し、フリックすると惰性で回り続ける
/// </summary>
public class EL_FlickRotation : MonoBehaviour
{
	/// <summary>
	/// Drags turn the object about this camera's axes; without one, about the world axes.
	/// </summary>
	public Camera	m_TargetCamera;

	// Each axis marked Freeze is held between its Min and Max euler angle.
	public bool		m_FreezeX;
	public float	m_MinX;
	public float	m_MaxX;
	public bool		m_FreezeY;
	public float	m_MinY;
	public float	m_MaxY;
	public bool		m_FreezeZ;
	public float	m_MinZ;
	public float	m_MaxZ;

	/// <summary>
	/// While false the object takes no input and does not spin.
	/// </summary>
	public bool		Enable = true;

	[SerializeField]
	private float	m_DegreePerPixel = 0.2f;
	[SerializeField]
	private float	m_Damping = 4f;

	// degrees per second: x about the horizontal axis (vertical drags), y about the vertical axis
	private Vector2	m_Velocity;
	private bool	m_Dragging;
	private Vector3	m_PrevPosition;

	/// <summary>
	/// Current spin speed in degrees per second.
	/// </summary>
	public float GetMagnitude()
	{
		return m_Velocity.magnitude;
	}

	public void Stop()
	{
		m_Velocity = Vector2.zero;
		m_Dragging = false;
	}

	void Update()
	{
		if (!Enable || Time.deltaTime <= 0f) {
			Stop();
			return;
		}

		bool down;
		Vector3 position;
		if (Input.touchCount > 0) {
			down = true;
			position = Input.GetTouch(0).position;
		} else {
			down = Input.GetMouseButton(0);
			position = Input.mousePosition;
		}

		if (down && m_Dragging) {
			Vector3 delta = position - m_PrevPosition;
			m_Velocity = new Vector2(delta.y, -delta.x) * m_DegreePerPixel / Time.deltaTime;
		} else if (!down) {
			m_Velocity = Vector2.Lerp(m_Velocity, Vector2.zero, m_Damping * Time.deltaTime);
		}
		m_Dragging = down;
		m_PrevPosition = position;

		Rotate(m_Velocity * Time.deltaTime);
	}

	private void Rotate(Vector2 angle)
	{
		// A drag to the right turns the near side of the globe to the right, an upward drag turns
		// it up.
		Vector3 right = m_TargetCamera != null ? m_TargetCamera.transform.right : Vector3.right;
		Vector3 up = m_TargetCamera != null ? m_TargetCamera.transform.up : Vector3.up;
		transform.rotation = Quaternion.AngleAxis(angle.x, right) * Quaternion.AngleAxis(angle.y, up) * transform.rotation;

		Vector3 euler = transform.localEulerAngles;
		if (m_FreezeX) euler.x = ClampAngle(euler.x, m_MinX, m_MaxX);
		if (m_FreezeY) euler.y = ClampAngle(euler.y, m_MinY, m_MaxY);
		if (m_FreezeZ) euler.z = ClampAngle(euler.z, m_MinZ, m_MaxZ);
		transform.localEulerAngles = euler;
	}

	/// <summary>
	/// Works on ranges that cross 360, e.g. 356 to 365 takes 2 as 362.
	/// </summary>
	private static float ClampAngle(float angle, float min, float max)
	{
		angle = min + Mathf.Repeat(angle - min, 360f);
		if (angle <= max) {
			return angle;
		}
		// Outside the range: the nearer end wins.
		return (angle - max < min + 360f - angle) ? max : min;
	}
}
