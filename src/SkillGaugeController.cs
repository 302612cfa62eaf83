/*
 * Animates a skill point bar and a current/max label with iTween. Initialize sets the max and
 * jumps to the current value in zero time. SkillPointTo clamps the target to [0, maxPoint] and
 * tweens from currentPoint. currentPoint changes only when a tween completes or is cancelled.
 */
using UnityEngine;

public class SkillGaugeController : MonoBehaviour {
	[SerializeField]	private exSpriteBorder skillGauge;
	[SerializeField]	private exSpriteFont valueText;
						private float currentPoint;
						private float maxPoint;
	[SerializeField]	private float borderThreshold = 0.5f;
	private string ValueFormat = "{0}/{1}";

	public void Initialize (int current, int max)
	{
		maxPoint = max;
		SkillPointTo(current, 0f);
	}

	public void SkillPointTo (int point, float duration = 0.3f)
	{
		// Stops a running tween and reads currentPoint from the bar's scale, so the new tween
		// starts where the bar currently is.
		if (this.GetComponent<iTween>()) {
			OnCancel ();
		}
		float targetPoint = point;
		targetPoint = Mathf.Clamp (targetPoint, 0, maxPoint);
		iTween.ValueTo (gameObject,
						iTween.Hash("from", currentPoint,
									"to", targetPoint,
									"time", duration,
									"onupdate", "OnUpdateGaugeValue",
									"oncomplete", "OnComplete"));
	}

	private void OnUpdateGaugeValue (float value)
	{
		// 30 of 100 gives a ratio of 0.3, which is below the default 0.5 threshold, so the bar
		// turns yellow.
		float threshold = value / maxPoint;
		skillGauge.transform.localScale = new Vector3(threshold, 1f, 1f);
		OnUpdateBarColor(threshold);
		valueText.text = string.Format (ValueFormat, Mathf.Floor(value), maxPoint);
		valueText.Commit();
	}

	private void OnUpdateBarColor (float threshold) {
		if (threshold < borderThreshold) {
			skillGauge.color = Color.yellow;
		}
		else {
			skillGauge.color = Color.green;
		}
		skillGauge.Commit();
	}

	private void OnComplete ()
	{
		// Derives the point from the bar's scale, so a cancelled tween leaves currentPoint at the
		// value it had reached.
		currentPoint = skillGauge.transform.localScale.x * maxPoint;
	}

	private void OnCancel ()
	{
		iTween.Stop (gameObject);
		OnComplete ();
	}

}
