/*
 * Swings the bottle with two oscillators, one rotating it about its local z axis and one moving it
 * vertically. Shake adds velocity to both.
 */
using UnityEngine;

public class GouseiItemShakeBottleSwinger : MonoBehaviour
{
	[SerializeField]
	private HarmonicOscillationTween rotationOscillator;

	[SerializeField]
	private HarmonicOscillationTween positionOscillator;

	[SerializeField]
	private Transform colliderTransform;

	[SerializeField]
	private float punchRotationVelocity = 1000;

	[SerializeField]
	private float punchPositionVelocity = 1000;

	[SerializeField]
	private GouseiItemShakeBottleBottom top, bottom;
	
	void Awake ()
	{
		rotationOscillator.ValueUpdated += OnRotationUpadated;
		rotationOscillator.Play();

		positionOscillator.ValueUpdated += OnPositionUpadated;
		positionOscillator.Play();
	}

	public void Shake(float power)
	{
		// The kick follows the current direction of motion, so it adds to the swing instead of
		// opposing it. Zero velocity counts as positive.
		if (rotationOscillator.VelocitySign() >= 0)
			rotationOscillator.LiftUpVelocity(punchRotationVelocity * power);
		else
			rotationOscillator.LiftUpVelocity(-punchRotationVelocity * power);

		if (positionOscillator.VelocitySign() >= 0)
			positionOscillator.LiftUpVelocity(punchPositionVelocity * power);
		else
			positionOscillator.LiftUpVelocity(-punchPositionVelocity * power);
	}

	private void OnRotationUpadated (float value)
	{
		// Rotation is rebuilt from z alone, discarding any x or y rotation.
		transform.localRotation = Quaternion.Euler(new Vector3(0, 0, value));
	}

	private void OnPositionUpadated (float value)
	{
		transform.localPosition = new Vector3(0.0f, value, 0.0f);
	}
}
