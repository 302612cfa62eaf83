/*
 * Plays the character's sound effects through the shared Sounds singleton. It plays an optional
 * idle sound at turn start, plus optional damage and death sounds 0.3 seconds after the event.
 * Subclasses supply the paths.
 */
using UnityEngine;
using System.Collections;

public class Logic_Character_Sound : Logic_Character_Base, ITurnChangeHandler, ICharacterStatusObserver {
	const float DAMAGE_SE_DELAY = 0.3f;
	
	public SEParameter Parameter {
		get { return Singleton<Sounds>.I.SEParameter; }
	}

	protected virtual string IdleSE { get { return null; } }
	protected virtual string DamageSE { get { return null; } }
	protected virtual string DieSE { get { return null; } }

	public override void Init(CharacterParameter parameter) {
	}

	public void PlaySE(string path) {
		Singleton<Sounds>.I.PlayBattleSE(path);
	}

	public void CollideSE() {
		PlaySE(Parameter.Common_Collide);
	}

	public IEnumerator OnTurnStart() {
		if (IdleSE != null) {
			PlaySE(IdleSE);
		}
		yield break;
	}

	public IEnumerator OnTurnEnd() {
		yield break;
	}
	
	public void OnCharacterAttacked(CharacterBase attacker, int attackNumber) {
	}
	
	public void OnCharacterDamage(CharacterBase target, int damage) {
		// Nothing is scheduled for inactive objects. The null check on DamageSE runs only when the
		// delayed callback fires.
		if (!gameObject.activeInHierarchy) {
			return;
		}
		Owner.InvokeAfterSeconds(() => {
			if (DamageSE != null) {
				PlaySE(DamageSE);
			}
		}, DAMAGE_SE_DELAY);
	}

	public void OnCharacterDie(CharacterBase target) {
		if (!gameObject.activeInHierarchy) {
			return;
		}
		Owner.InvokeAfterSeconds(() => {
			if (DieSE != null) {
				PlaySE(DieSE);
			}
		}, DAMAGE_SE_DELAY);
	}
}
