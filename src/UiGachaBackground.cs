/*
 * Plays the camera animation clip for a gacha phase, choosing the clip by the phase's integer
 * value; the INIT phase stops the animation instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGachaBackground : MonoBehaviour
{
	public Animation CameraAnimation;
	public List<AnimationClip> clips = new List<AnimationClip>();

	public void Stop()
	{
		CameraAnimation.Stop();
	}

	public void Play(GACHA_PHASE phase)
	{
		if (phase == GACHA_PHASE.INIT) {
			CameraAnimation.Stop();
			return;
		}

		// The clip list must have an entry at each phase's integer value that gets played.
		CameraAnimation.Play(clips[(int)phase].name);
	}
}
