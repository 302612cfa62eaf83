/*
 * In Start, turns the object once by a random angle on each axis within ± that axis's maximum,
 * relative to its current rotation. By default only Y varies, by up to ±360 degrees.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour
{
	public float	rotationMaxX	= 0.0f;
	public float	rotationMaxZ	= 0.0f;
	public float	rotationMaxY	= 360.0f;
	
	private void	Start()
	{
		float	rotationX	= Random.Range( -rotationMaxX, rotationMaxX );
		float	rotationY	= Random.Range( -rotationMaxY, rotationMaxY );
		float	rotationZ	= Random.Range( -rotationMaxZ, rotationMaxZ );
		
		transform.Rotate( rotationX, rotationY, rotationZ );
	}
}
