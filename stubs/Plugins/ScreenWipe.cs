// Stand-in of the Unify-wiki ScreenWipe script (its CrossFadePro, with this code's delay and IsFade).
using System.Collections;
using UnityEngine;

/// <summary>Cross-fades from one camera to another; nothing draws the blend here, the fade only takes its time.</summary>
public class ScreenWipe : MonoBehaviour
{
	/// <summary>True from the start of a cross-fade (its delay included) to its end.</summary>
	public bool IsFade { get; private set; }

	/// <summary>Waits delay, blends over time, then leaves only the camera faded to active.</summary>
	public IEnumerator CrossFadePro(Camera cam1, Camera cam2, float time, float delay)
	{
		IsFade = true;
		if (delay > 0f) yield return new WaitForSeconds(delay);
		for (float t = 0f; t < time; t += Time.deltaTime) yield return null;
		if (cam1 != cam2) cam1.gameObject.SetActive(false);
		cam2.gameObject.SetActive(true);
		IsFade = false;
	}
}
