/*
 * Holds separate portrait and landscape position, size and border size values; its own Start and
 * Update do nothing with them.
 */
using UnityEngine;

public class OrientationInfo : MonoBehaviour
{
	public Vector3 m_PortraitPosition = new Vector3( 0.5f,0.5f,0f );
	public Vector3 m_LandscapePosition = new Vector3( 0.5f,0.5f,0f );
	public Vector3 m_PortraitSize = Vector3.one;
	public Vector3 m_LandscapeSize = Vector3.one;
	public Vector2 m_PortraitBorderSize;
	public Vector2 m_LandscapeBorderSize;

	private void Start ()
	{
	
	}
	
	private void Update ()
	{
	
	}
}
