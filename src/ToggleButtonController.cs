/*
 * Provides an empty onCloseCompleted handler; calling it has no effect.
 */
using UnityEngine;

public class ToggleButtonController : MonoBehaviour {

	public void onCloseCompleted()
	{
	}
}
