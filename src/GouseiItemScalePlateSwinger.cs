/*
 * Tilts this plate about its local x axis according to how fast the scale axis turns around y.
 * While the axis turns, the oscillator is paused and the tilt is set directly. Once the axis slows
 * below threshold, the oscillator resumes so the plate swings back freely.
 */
using UnityEngine;

public class GouseiItemScalePlateSwinger : MonoBehaviour
{
	[SerializeField]
	private HarmonicOscillationTween oscillator;

	[SerializeField]
	private Transform scaleAxisObject;

	private float previousAxisRotation;

	[SerializeField]
	private float maxRotation = 90.0f;

	[SerializeField]
	private float rotationCoefficient = 0.5f;

	[SerializeField]
	private float lerpCoefficient = 1.0f;

	[SerializeField]
	private float threshold = 0.001f;

	void Start ()
	{
		// Euler angles come in 0–360, so values at or above 180 are mapped to negative. This keeps
		// a small turn on either side of zero small.
		previousAxisRotation = scaleAxisObject.localRotation.eulerAngles.y;

		if (previousAxisRotation >= 180)
		{
			previousAxisRotation = -(360 - previousAxisRotation);
		}

		oscillator.ValueUpdated += OnValueUpdated;

		Init();
	}

	void Update ()
	{ 
		var axisAngle = scaleAxisObject.localRotation.eulerAngles.y;

		if (axisAngle >= 180)
		{
			axisAngle = -(360 - axisAngle);
		}

		// This is degrees per second between frames. For example, 2 degrees in 0.02 s gives 100,
		// which with rotationCoefficient 0.5 becomes a target of 50, inside the 0–maxRotation
		// clamp.
		var axisVelocity = (axisAngle - previousAxisRotation) / Time.deltaTime;

		if (Mathf.Abs(axisVelocity) >= threshold)
		{
			oscillator.Pause();

			var plateAngle = transform.localRotation.eulerAngles.x;

			if (plateAngle >= 180)
			{
				plateAngle = -(360 - plateAngle);
			}

			var targetAngle = Mathf.Abs(axisVelocity * rotationCoefficient);

			if (targetAngle >= 180)
			{
				targetAngle = -(360 - targetAngle);
			}

			var nextAngle = Mathf.Lerp(plateAngle, Mathf.Clamp(targetAngle, 0, maxRotation), lerpCoefficient);

			oscillator.SetValue(nextAngle);
		}
		else
		{
			oscillator.Play();
		}

		previousAxisRotation = axisAngle;
	}

	public void Init()
	{
		oscillator.SetValue(0.0f);
		oscillator.SetVelocity(0.0f);
		oscillator.maxAmplitude = maxRotation;
		oscillator.Play();
	}

	private void OnValueUpdated(float value)
	{
		transform.localRotation = Quaternion.Euler(new Vector3(value, transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z));
	}
}
