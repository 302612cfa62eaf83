/*
 * Holds an editable animation curve and a speed, defaulting to 2.
 */
using UnityEngine;

public class AnimationCurveParam : MonoBehaviour
{
	public AnimationCurve curve;
	public float speed = 2.0f;
}
