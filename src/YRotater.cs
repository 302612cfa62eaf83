using UnityEngine;

/// <summary>
/// Spins about local Y at rot_velocity degrees per second, from the starting Euler angles.
/// </summary>
public class YRotater : MonoBehaviour
{

  public float x_rot;
  public float y_rot;
  public float z_rot;
  public float rot_velocity = 720.0f;
	void Start () {
    x_rot =transform.localEulerAngles.x;
    y_rot =transform.localEulerAngles.y;
    z_rot =transform.localEulerAngles.z;
	}
	
	// Update is called once per frame
	void Update () {
    // Rebuilding from stored angles avoids gimbal drift; 720 gives two turns per second.
    transform.localRotation = Quaternion.Euler(x_rot, y_rot, z_rot);
    y_rot += rot_velocity * Time.deltaTime;	
	}
}

public class OrbitalRotation: MonoBehaviour {
  public float angularVelocity = 45f;

  /// <summary>
  /// Angle is converted to radians for this RotateAround overload.
  /// </summary>
  void Update() {
    // rotate a little bit each update about the up axis
    transform.RotateAround(transform.up, Mathf.Deg2Rad * angularVelocity * Time.deltaTime);
  }
}
