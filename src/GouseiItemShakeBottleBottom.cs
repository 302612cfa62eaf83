/*
 * Bobs this object vertically around its starting height with an oscillator. Punch kicks it only
 * when it has nearly stopped, so repeated punches don't stack.
 */
using UnityEngine;

public class GouseiItemShakeBottleBottom : MonoBehaviour
{
	[SerializeField]
	private HarmonicOscillationTween oscillator;

	[SerializeField]
	private float velocity;

	[SerializeField]
	private bool inverse = false;

	[SerializeField]
	private float threshold = 1.0f;
	
	void Awake ()
	{
		oscillator.ValueUpdated += OnRotationUpadated;
		oscillator.center = transform.localPosition.y;
		oscillator.SetValue(oscillator.center);
		oscillator.Play();
	}

	public void Punch()
	{
		if (Mathf.Abs(oscillator.GetVelocity()) <= threshold)
			oscillator.SetVelocity(inverse ? -velocity : velocity);
	}

	private void OnRotationUpadated (float value)
	{
		// X and z are reset to 0 on every update.
		transform.localPosition = new Vector3(0.0f, value, 0.0f);
	}
}
