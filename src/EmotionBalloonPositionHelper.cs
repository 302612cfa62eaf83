/*
 * Anchors emotion balloons to a character. It keeps the set of balloons currently shown there and
 * gives each new one a z depth one step beyond the lowest z among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EmotionBalloonPositionHelper : MonoBehaviour {
	
	// transform of emoting chara
	private Transform CacheTrans;
	
	private float offsetHeight = -1f;
	
	private HashSet<EffectBase> effects = new HashSet<EffectBase>();
	
	void Awake() {
		this.effects.Clear();
		this.CacheTrans = this.transform;
	}
	
	public Vector3 WorldPosition {
		get {
			return Vector3Utils.MergeZ(this.CacheTrans.position, -50);
		}
	}
	
	public float Depth {
		get {
			if (this.effects.Any() && this.effects != null) {
				var effects = this.effects.OrderBy((e) => { return e.transform.localPosition.z; }).ToArray();
				
				var effect = effects.FirstOrDefault();
				if (effect != null && effect.transform != null)
				{
					// If WorldPosition.z is w and the lowest registered local z is -2, the result
					// is w + (-2 - 1) = w - 3.
					return this.WorldPosition.z + (effect.transform.localPosition.z - 1f);
				}
			}
			
			// With an empty set the count is zero, so the result is WorldPosition.z itself.
			return this.WorldPosition.z + this.NumOfShowingEffects * -1f;
		}
	}
	
	public int NumOfShowingEffects {
		get {
			return this.effects.Count();
		}
	}
	
	public void Register(EffectBase effect) {
		this.effects.Add(effect);
	}
	
	public void UnRegister(EffectBase effect) {
		if (this.effects.Contains(effect)) {
			this.effects.Remove(effect);
		}
	}
}
