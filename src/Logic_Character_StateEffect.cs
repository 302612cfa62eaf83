/*
 * Keeps the character's effects in step with its current state. On each StateChanged event, it
 * asks the subclass for that state's effect names. It then deactivates instances no longer listed
 * and activates new ones, tracked by name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class Logic_Character_StateEffect : Logic_Character_Base {
	HashSet<string> _effects = new HashSet<string>();
	Dictionary<string, EffectBase> _effectInstances = new Dictionary<string, EffectBase>();

	public override void Init(CharacterParameter chara) {
		Owner.State.StateChanged += StateChanged;
		AddEffectsForState(Logic_Character_State.STATE.NONE);
	}

	virtual public IEnumerable<string> GetEffectsForState(Logic_Character_State.STATE state) {
		return null;
	}

	virtual protected void InitializeEffect(EffectBase effect) {
	}

	void StateChanged(object sender, System.EventArgs e) {
		var state = (Logic_Character_State) sender;
		AddEffectsForState(state.Current);
	}

	void AddEffectsForState(Logic_Character_State.STATE state) {
		var nextEffects = GetEffectsForState(state);
		// GetEffectsForState must return a non-null sequence of distinct names, because it is
		// enumerated here and duplicates would break the dictionary Add. ToArray takes a snapshot
		// before _effects is modified.
		foreach (var effect in _effects.Where(effect => !nextEffects.Contains(effect)).ToArray()) {
			RemoveEffect(effect);
		}
		foreach (var effect in nextEffects.Where(effect => !_effects.Contains(effect)).ToArray()) {
			AddEffect(effect);
		}
	}
	
	void AddEffect(string effect) {
		_effects.Add(effect);
		var instance = Owner.Effect.ActivateEffect(effect, Vector3.zero, false);
		_effectInstances.Add(effect, instance);
		// The effect spawns at the origin, so an attached Chaser is pointed at the owner's
		// transform.
		var chaser = instance.GetComponent<Chaser>();
		if (chaser) {
			chaser.Target = Owner.CacheTrans;
		}
		InitializeEffect(instance);
	}
	
	void RemoveEffect(string effect) {
		if (_effects.Contains(effect)) {
			_effects.Remove(effect);
			Owner.Effect.DeactivateEffect(_effectInstances[effect]);
			_effectInstances.Remove(effect);
		} else {
			throw new System.InvalidOperationException();
		}
	}
}
