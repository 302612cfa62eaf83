/*
 * A singleton that GUIClip reconfigures. Its initialization does nothing.
 */
using UnityEngine;

public class GUIClipCamera : Singleton<GUIClipCamera>
{
	protected override void Initialize()
	{
	}
}
