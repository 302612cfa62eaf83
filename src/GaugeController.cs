/*
 * Drives a bar whose sprite width is a 0–1 fraction of the full width the sprite had when first
 * measured, set at once or tweened linearly with iTween.
 */
using UnityEngine;

public class GaugeController : MonoBehaviour
{
	[SerializeField]
	private exSpriteBorder gaugeSprite;

	private float maxSpriteLength;

	private void Awake()
	{
		InitLength();
	}

	private void InitLength()
	{
		// The full width is taken only once, while it is still zero, so later width changes do not
		// shrink the scale.
		if (maxSpriteLength == 0)
		{
			maxSpriteLength = gaugeSprite.width;
		}
	}

	public void Reset()
	{
		iTween.Stop(this.gameObject);
		SetSpriteWidth(0f);
	}

	public void Stop()
	{
		iTween.Stop(this.gameObject);
	}

	public void SetValue(float value, float animationDuration=0f, System.Action onAnimationFinished=null)
	{
		// Stopping any running tween first lets a new value replace an animation instead of
		// competing with it.
		iTween.Stop(this.gameObject);
		value = Mathf.Clamp01(value);
		// For example, a full width of 200 and a value of 0.35 give a width of 70; values outside
		// 0–1 are clamped first.
		float targetWidth = maxSpriteLength * value;

		// Immediately
		if (animationDuration < float.Epsilon)
		{
			// A duration below float.Epsilon applies the width at once and calls the callback
			// synchronously.
			SetSpriteWidth (targetWidth);

			if (onAnimationFinished != null)
			{
				onAnimationFinished();
			}

			return;
		}

		// Animation
		iTween.ValueTo (this.gameObject,
			iTween.Hash(
				"from", GetCurrentSpriteWidth(),
				"to", targetWidth,
				"time", animationDuration,
				"easetype", iTween.EaseType.linear,
				"onupdate", (System.Action<float>)(v => {
					SetSpriteWidth (v);
				}),
				"oncomplete", (System.Action)(() => {
					// Writing the exact target width on completion guarantees the bar ends on the
					// requested value.
					SetSpriteWidth (targetWidth);

					if (onAnimationFinished != null)
					{
						onAnimationFinished();
					}
				})
			)
		);
	}

	private void SetSpriteWidth(float width)
	{
		// Measures the full width before the first write, in case this runs before Awake.
		InitLength();
		gaugeSprite.width = width;
		gaugeSprite.Commit();
	}

	private float GetCurrentSpriteWidth()
	{
		return gaugeSprite.width;
	}
}
