/*
 * Drives this object's local y through a spring oscillator whose rest point sinks as models are
 * added, and kicks the plate down when that rest point moves. Start records the starting height
 * that every later call measures from.
 */
using UnityEngine;

public class GouseiItemScalePlateSpring : MonoBehaviour
{
	[SerializeField]
	private HarmonicOscillationTween oscillator;

	private float defaultCenter;

	[SerializeField]
	private float maxDistance = 10;

	[SerializeField]
	private int maxModelCount = 15;
	
	void Start ()
	{
		defaultCenter = transform.localPosition.y;

		oscillator.ValueUpdated += OnValueUpdated;
		
		Init();
	}

	public void Init()
	{
		oscillator.center = defaultCenter;
		oscillator.maxAmplitude = maxDistance;
		oscillator.SetValue(defaultCenter);
		oscillator.Play();
	}


	public void Punch (float power)
	{
		power = Mathf.Clamp01(power);
		oscillator.SetValue(-power * maxDistance + oscillator.center);
	}

	public void SetModelCount (int count)
	{
		var prevCenter = oscillator.center;

		// With r = count / maxModelCount, progress = r(r−2), which is 0 at zero models and −1 at
		// maxModelCount. For example, count 5 of 15 gives −5/9, about 5.6 units down with
		// maxDistance 10.
		var progress = (float)count / maxModelCount * ((float)count / maxModelCount - 2.0f);

		oscillator.center = defaultCenter + progress * maxDistance;

		var diff = oscillator.center - prevCenter;

		if (0.1f < Mathf.Abs(diff))
			Punch(Mathf.Abs(diff));
	}

	private void OnValueUpdated (float value)
	{
		transform.localPosition = new Vector3(transform.localPosition.x, value, transform.localPosition.z);
	}
}
