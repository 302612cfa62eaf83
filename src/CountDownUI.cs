/*
 * Shows a countdown as a whole-second number plus a circular indicator that fills over each
 * second, driven by callers passing the remaining time every frame. Each new whole second triggers
 * a short scale pulse. Stop hides everything and resets the state, and the finish animation fades
 * a "Skip" label in and out before stopping.
 */
using UnityEngine;
using System.Collections;

public class CountDownUI : Singleton<CountDownUI>
{
	[SerializeField]
	private CircularIndicator indicator;
	[SerializeField]
	private exSpriteFont num;

	public bool IsPlaying { get; private set;}

	protected override void Initialize ()
	{ }

	private int prevCount;

	public void UpdateCountDown(float remainingTime)
	{
		IsPlaying = true;
		int count = Mathf.FloorToInt(remainingTime);

		if (prevCount != count)
		{
			prevCount = count;
			StartCoroutine(IEScaleAnimation());
		}

		this.num.gameObject.SetActive(true);
		this.indicator.gameObject.SetActive(true);

		this.num.text = count.ToString();
		num.Commit();
		// With 2.3 seconds left, the label shows 2 and the indicator ratio is 1 - 0.3 = 0.7.
		this.indicator.SetRatio(1 - (remainingTime - count));
	}

	public void PlayCountFinishAnim()
	{
		Stop();
		StartCoroutine(IECountFinishAnim());
	}

	public void Stop()
	{
		// Halts any running pulse or finish coroutine before resetting, which PlayCountFinishAnim
		// relies on.
		StopAllCoroutines();
		this.num.text = string.Empty;
		this.num.botColor = Color.white;
		this.num.topColor = Color.white;
		this.num.Commit();
		this.num.gameObject.SetActive(false);
		this.indicator.gameObject.SetActive(false);
		this.transform.localScale = Vector3.one;
		prevCount = 0;
		IsPlaying = false;
	}

	private IEnumerator IECountFinishAnim()
	{
		this.num.gameObject.SetActive(true);
		this.num.text = "Skip";
		this.num.botColor = Color.clear;
		this.num.topColor = Color.clear;
		this.num.Commit();
		var time = 0f;
		while (time < 1f) {
			this.num.botColor = new Color(1, 1, 1, Mathf.Sin(3.14f * time));
			this.num.topColor = new Color(1, 1, 1, Mathf.Sin(3.14f * time));
			this.num.Commit();
			this.transform.localScale = Vector3.one + Vector3.one * Mathf.Sin(3.14f * time) * 0.1f;
			time += Time.deltaTime;
			yield return null;
		}
		this.Stop();
	}

	private IEnumerator IEScaleAnimation()
	{
		var time = 0f;
		while (time < 1f) {
			this.transform.localScale = Vector3.one + Vector3.one * Mathf.Sin(3.14f * time) * 0.2f;
			// Dividing by 0.2 makes the pulse last about 0.2 seconds.
			time += Time.deltaTime / 0.2f;
			yield return null;
		}
		this.transform.localScale = Vector3.one;
	}
}
