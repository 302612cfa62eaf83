/*
 * Holds inspector references to a transform tweener and a color tweener, and defines no behaviour
 * of its own.
 */
using UnityEngine;

public class AutoToggleTweener : MonoBehaviour {
	
	[SerializeField]
	private ToggleTransformTweener transformTweener;
	[SerializeField]
	private ToggleColorTweener colorTweener;

}
