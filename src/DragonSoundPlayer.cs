/*
 * Maps sound aliases to dragon clip paths and plays them when the dragon's animator or height
 * reaches set points. The static constructor fills the alias table once for the type. Awake caches
 * the Dragon and registers condition-and-action pairs with InvokeWhenever.
 */
using UnityEngine;

public class DragonSoundPlayer : SoundPlayerTemplate<DragonSoundPlayer>
{
	private Dragon _owner;

	static DragonSoundPlayer()
	{
		// The table is static, so these aliases exist before any instance plays a sound. LAND
		// reuses a common bump clip.
		SharedSoundPathsForAliases.Add("ROAR", "Dragon/Dragon_Roar");
		SharedSoundPathsForAliases.Add("MOVE", "Dragon/Dragon_Move");
		SharedSoundPathsForAliases.Add("BREATH", "Dragon/Dragon_Breath");
		SharedSoundPathsForAliases.Add("LAND", "Common/Bump");
	}

	private void Awake()
	{
		this._owner = UnityUtils.GetComponent<Dragon>(this);

		// 威嚇(前) //
		this.InvokeWhenever(() => {
			// Each condition returns false until the Animation component exists, so these pairs
			// can be registered in Awake, before the dragon is set up.
			if(this._owner.Animation) {
				return this._owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("FIRST_ROAR");
			}
			return false;
		}, () => {
			this.PlaySound("ROAR");
		});

		// 威嚇(後) //
		this.InvokeWhenever(() => {
			if(this._owner.Animation) {
				var info = this._owner.Animation.AnimatorStateInfo;
				return info.tagHash == AnimatorHashes.GetHash("ROAR") && info.normalizedTime >= 0.2f;
			}
			return false;
		}, () => {
			this.PlaySound("ROAR");
		});

		// 被ダメージ //
		this.InvokeWhenever(() => {
			if(this._owner.Animation) {
				var info = this._owner.Animation.AnimatorStateInfo;
				// normalizedTime is at least 0 from the start, so this condition holds as soon as
				// DAMAGE_ROAR is entered.
				return info.tagHash == AnimatorHashes.GetHash("DAMAGE_ROAR") && info.normalizedTime >= 0.0f;
			}
			return false;
		}, () => {
			this.PlaySound("ROAR");
		});

		// 飛び立ち //
		this.InvokeWhenever(() => {
			if(this._owner.Animation) {
				return this._owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("FIRST_LANDING_FLAP");
			}
			return false;
		}, () => {
			this.PlaySound("MOVE");
		});

		// 飛行(ループ) //
		this.InvokeWhenever(() => {
			if(this._owner.Animation) {
				return this._owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("FLYING_FLAP");
			}
			return false;
		}, () => {
			// The flap loop is muted while the dragon is in DRAGON_FIRST_LANDING.
			if(this._owner.State && this._owner.State.Current != Logic_Character_State.STATE.DRAGON_FIRST_LANDING) {
				this.PlaySound("MOVE");
			}
		});

		// 着陸 //
		this.InvokeWhenever(() => {
			// Landing is detected by height alone (y ≤ 0.1). It is silenced while the state is
			// NONE or no state component exists.
			return this._owner.CacheTrans.position.y <= 0.1f;
		}, () => {
			if(this._owner.State && this._owner.State.Current != Logic_Character_State.STATE.NONE) {
				this.PlaySound("LAND");
			}
		});

		// メテオブレス //
		this.InvokeWhenever(() => {
			if(this._owner.Animation) {
				var info = this._owner.Animation.AnimatorStateInfo;
				return info.tagHash == AnimatorHashes.GetHash("METEOR") && info.normalizedTime >= 0.2f;
			}
			return false;
		}, () => {
			this.PlaySound("BREATH");
		});
	}
}
