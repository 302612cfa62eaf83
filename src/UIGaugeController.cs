/*
 * Animates the HP and skill gauge materials toward new ratios over 0.3 s with linear iTween value
 * tweens, and allows direct sets and an HP colour change.
 */
using System;
using UnityEngine;

public class UIGaugeController : MonoBehaviour
{
	[SerializeField]
	private MeshRenderer hpGauge;
	[SerializeField]
	private MeshRenderer skillGauge;

	private float prevHp = 0f;
	private float prevSp = 0f;

	private float currentHp = 0f;
	private float currentSp = 0f;

	private float duration = 0.3f;

	public void UpdateHp(float hp)
	{
		// Skips when the new value equals the last value shown, so repeated calls with the same HP
		// start no tween.
		if (prevHp == hp) return;

		if (hpGauge.GetComponent<iTween>()) {
			iTween.Stop(hpGauge.gameObject);
		}

		// SetHp also updates prevHp on every frame, so an interrupted tween restarts from the
		// value on screen: going from 1 to 0.4 and interrupted at 0.7, UpdateHp(0.2) then tweens
		// from 0.7 to 0.2.
		iTween.ValueTo(hpGauge.gameObject, iTween.Hash(
			"from", prevHp,
			"to", hp,
			"time", duration,
			"onupdate", (Action<float>)((value) =>
			{
				SetHp(value);
			}),
			"oncomplete", (Action)(() =>
			{
				prevHp = hp;
			}),
			"easetype", iTween.EaseType.linear
		));
	}

	public void SetHpColor(Color color)
	{
		hpGauge.material.SetColor("_Color",color);
	}

	public void UpdateSp(float sp)
	{
		// Same rule as for HP: equal values are skipped, and a running tween restarts from the
		// last value shown.
		if (prevSp == sp) return;

		if (skillGauge.GetComponent<iTween>()) {
			iTween.Stop(skillGauge.gameObject);
		}

		iTween.ValueTo(skillGauge.gameObject, iTween.Hash(
			"from", prevSp,
			"to", sp,
			"time", duration,
			"onupdate", (Action<float>)((value) =>
			{
				SetSp(value);
			}),
			"oncomplete", (Action)(() =>
			{
				prevSp = sp;
			}),
			"easetype", iTween.EaseType.linear
		));
	}

	public void SetHp(float value)
	{
		hpGauge.material.SetFloat("_HPRatio", value);
		prevHp = value;
	}

	public void SetSp(float value)
	{
		skillGauge.material.SetFloat("_SkillRatio", value);
		prevSp = value;
	}
}
