/*
 * Plays the ROAR effect at the dragon's nose once each time the animator enters the FIRST_ROAR
 * tag. The flag resets when the tag is left, and nothing runs before the dragon has initialized.
 */
using UnityEngine;

public class DragonRoarEffectController : MonoBehaviour {

	private Dragon _owner;
	private bool _effectPlayed = false;

	private void Awake() {
		this._owner = UnityUtils.GetComponent<Dragon>(this);
	}

	private void Update() {
		if(!this._owner.HasInitialized) return;
		if(this._owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("FIRST_ROAR")) {
			if(!this._effectPlayed) {
				this._owner.EffectPlayer.PlayEffectOneShot("ROAR", this._owner.Nose.position);
				this._effectPlayed = true;
			}
		} else {
			this._effectPlayed = false;
		}
	}

}
