/*
 * Shows experience as two overlaid gauges scaled by a maximum: one for current progress and one
 * for progress plus the expected gain. SetMaxExp must be called before the other setters, since
 * each of them redraws both gauges.
 */
using UnityEngine;

public class GouseiExpGaugeController : MonoBehaviour
{
	/// <summary>
	/// 素材アイテム選択時とかに増加予定の経験値を表示するゲージ
	/// </summary>
	[SerializeField]
	private GaugeController expectedGaugeController;

	/// <summary>
	/// 次のレベルであげられる経験値を表示するゲージ
	/// </summary>
	[SerializeField]
	private GaugeController nextGaugeController;

	private float maxExp;
	private float expectedExp;
	private float nextExp;

	public void Init()
	{
		maxExp = 0;
		expectedExp = 0;
		nextExp = 0;

		expectedGaugeController.SetValue(0f);
		nextGaugeController.SetValue(0f);
	}

	public void SetMaxExp(int max)
	{
		maxExp = max;
	}

	public void SetExpectedExp(int expected)
	{
		expectedExp = expected;

		UpdateGauges();
	}
	
	public void SetNextExp(int next)
	{
		nextExp = next;

		UpdateGauges();
	}

	private void UpdateGauges()
	{
		// A zero maximum would divide by zero, so the update logs and does nothing.
		if (maxExp < float.Epsilon)
		{
			Debug.LogError("[GouseiExpGaugeController] Please set max exp before.");
			return;
		}

		nextGaugeController.SetValue(nextExp / maxExp);
		// For example, max 1000, next 300 and expected 200 set the next gauge to 0.3 at once and
		// tween the expected gauge to 0.5 over 0.5 seconds; GaugeController clamps sums above the
		// maximum.
		expectedGaugeController.SetValue((nextExp + expectedExp) / maxExp, 0.5f);
	}
}
