/*
 * Procedural animation for the small mushroom: Update runs a sine bob on Y, and two iTween value
 * tweens handle deflating and igniting. Deflate and Ignition turn the idle bob off and return a
 * wait that matches their tween time; only Idle turns it back on.
 */
using UnityEngine;
using System.Collections;

public class SmallMushroomAnimator : MonoBehaviour
{
	// Inspectorパラメータ
	public float Frequency = 1.5f;
	public float MinScaleY = 0.9f;
	public float MaxScaleY = 1.1f;
	
	private Transform _cachedTransform;
	private float _randomAngle;
	private bool _idleAnimation = true;

	public void Idle()
	{
		this._idleAnimation = true;
	}
	
	public YieldInstruction Deflate()
	{
		this._idleAnimation = false;
		
		Hashtable h = new Hashtable();
		h["from"] = 0f;
		h["to"] = 1f;
		h["onupdate"] = (System.Action<float>)((t) => {
			// Scale and wobble shrink with nt and reach zero at the end. The tilt is re-rolled
			// every update, up to ±20 degrees.
			var nt = 1f - t;
			this.transform.localRotation = Quaternion.Euler(
				Random.Range(-20f, 20f) * nt,
				0f,
				Random.Range(-20f, 20f) * nt
			);
			this.transform.localScale = Vector3.one * nt;
		});
		h["easetype"] = iTween.EaseType.easeInQuart;
		h["time"] = 0.6f;
		iTween.ValueTo(this.gameObject, h);

		return new WaitForSeconds(0.6f);
	}
	
	public YieldInstruction Ignition()
	{
		this._idleAnimation = false;
		
		Hashtable h = new Hashtable();
		h["from"] = 0f;
		h["to"] = 1f;
		h["onupdate"] = (System.Action<float>)((t) => {
			// Grows from 0.5 at t=0 to 1.1 at t=1, jittered by ±10% on every update.
			this.transform.localScale = Vector3.one * Random.Range(0.9f, 1.1f) * (0.5f + t * 0.6f);
		});
		h["easetype"] = iTween.EaseType.easeOutQuart;
		h["time"] = 0.5f;
		iTween.ValueTo(this.gameObject, h);

		return new WaitForSeconds(0.5f);
	}

	void Awake()
	{
		this._cachedTransform = this.transform;
		// A random phase per instance keeps mushrooms spawned together from bobbing in step.
		this._randomAngle = Random.Range(0, 360) * Mathf.Deg2Rad;
	}

	void Update()
	{
		if (this._idleAnimation) {
			// Maps the sine from −1..1 to 0..1, then to MinScaleY..MaxScaleY: 1.1 at the peak and
			// 0.9 at the trough. At 1.5 Hz one cycle lasts about 0.67 s.
			float normScale = Mathf.Sin(2 * Mathf.PI * this.Frequency * Time.time + this._randomAngle) / 2 + 0.5f;
			normScale = this.MinScaleY + (this.MaxScaleY - this.MinScaleY) * normScale;
			this._cachedTransform.localScale = new Vector3(1f, normScale, 1f);
		}
	}
}
