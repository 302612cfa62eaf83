/*
 * Projectile helpers that use Unity's global gravity setting.
 */
using UnityEngine;
public class ObliquePhysics
{
    public static Vector3 Gravity { get { return Physics.gravity; } }

	public static Vector3 GetObliquingPosition( Vector3 from,Vector3 velocity,float time )
	{
        // Constant-acceleration position from + v·t + ½·g·t².
        return from + velocity * time + 0.5f * Gravity * Mathf.Pow(time, 2);
	}

	public static Vector3 GetLandingPosition(Vector3 from, Vector3 velocity)
	{
		// Time to return to the starting height: with velocity.y 9.81 and gravity.y -9.81, t is 2
		// seconds.
		float time = -2.0f * velocity.y / Gravity.y;
		return GetObliquingPosition(from, velocity, time);
	}
    
	public static Vector3 GetObliqueVelocity( Vector3 direction , Vector3 from , Vector3 to , float height )
	{
		float length = Mathf.Abs((to - from).magnitude);

        return direction * length + Vector3.up * 10f;
	}
}
