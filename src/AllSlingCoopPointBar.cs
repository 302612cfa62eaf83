/*
 * Turns a normalized progress value into a bar width by scaling the sprite border's relative
 * width.
 */
using UnityEngine;

public class AllSlingCoopPointBar : MonoBehaviour
{
	const float maxRelativeWidth = 1.00f;

	FlexibleSpriteBorder _border;
	float _progress = 0f;

	void Awake()
	{
		_border = GetComponent<FlexibleSpriteBorder>();
	}

	public float NormalizedProgress
	{
		get { return _progress; }
		set
		{
			_progress = Mathf.Clamp01(value);
			// Mathf.Lerp clamps its t to 0..1, so a value of 1.5 still gives width 1.0.
			_border.RelativeWidth = Mathf.Lerp(0f, maxRelativeWidth, value);
		}
	}
}
