/*
 * Tracks the effects shown for one stage object and gives each new effect a z offset 0.01 further
 * negative than the one before. The offset count resets only when no effect is registered at the
 * end of a frame. It also spawns the weakness and combo-link label effects for a character.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class EffectUIHelper : MonoBehaviour {
	
	public StageObjectBase Owner { get; private set; }
	
	/// <summary>
	/// Counts registrations, not live effects. UnRegister leaves it unchanged, so after three
	/// Register calls Depth is -0.03 until LateUpdate finds the set empty and resets it.
	/// </summary>
	private int depthCount = 0;
	
	public void Initialize(StageObjectBase owner) {
		this.effects.Clear();
		Owner = owner;
	}
	
	public Vector3 WorldPosition {
		get { return Vector3Utils.MergeY(Owner.CacheTrans.position, Owner.MaxBound.y); }
	}
	
	public float Depth {
		get { return this.depthCount * -0.01f; }
	}
	
	private HashSet<EffectBase> effects = new HashSet<EffectBase>();
	
	void LateUpdate() {
		if (!this.effects.Any()) {
			this.depthCount = 0;
		}
	}
	
	public int NumOfShowingEffects {
		get { return this.effects.Count(); }
	}
	
	public void Register(EffectBase effect) {
		this.depthCount++;
		this.effects.Add(effect);
	}
	
	public void UnRegister(EffectBase effect) {
		if (this.effects.Contains(effect)) {
			this.effects.Remove(effect);
		}
	}
	
	public void ShowWeaknessLabel(CharacterBase Owner)
	{
		// The label is created at (0, -1000, 0), and Play then receives the character and 0.8.
		WeaknessEffect effect = Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.Common_Weakness, Vector3.down * 1000f) as WeaknessEffect;
		effect.Play(Owner, 0.8f);
	}

	public void ShowComboLinkLabel(CharacterBase Owner)
	{
		ComboLinkLabelEffect effect = Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.Common_ComboLinkLabel, Vector3.down * 1000f) as ComboLinkLabelEffect;
		effect.Play(Owner, 0.8f);
	}
	
}
