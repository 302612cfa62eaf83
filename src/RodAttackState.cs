/*
 * Implements the rod swing. Stopping the run executes a sync, a stop and an attack operation. The
 * attack coroutine waits until the tagged attack animation passes 54% of its cycle. It then
 * damages every alive, active, non-flying object of another team inside a 6-radius, 120-degree
 * fan, and adds one combo per target. It waits for the animation to reach its end, clears the
 * animator flags and calls FinishAttack.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;



public class RodAttackState : WeaponAttackState {
	private const float ATTACK_FAN_RADIUS = 6.0f;
	private const float ATTACK_FAN_ANGLE = 120.0f;
	
	private FanArea _fanArea;
	
	public override void OnEnter() {
		// The fan area is created and hidden only on the first entry, then reused.
		if( !this._fanArea ) {
			this._fanArea = AIUtil.CreateFanArea(this.Owner);
			this._fanArea.Radius = ATTACK_FAN_RADIUS;
			this._fanArea.CentralAngle = ATTACK_FAN_ANGLE;
			this._fanArea.Hide();
		}
		
		base.OnEnter();
	}
	
	protected override void Attack(StageObjectBase mainTarget, Vector3 hitNormal, System.Action completionHandler) {
		this.StartCoroutine(this._Attack(mainTarget, completionHandler));
	}
	
	protected override void OnRunningStop() {
		var op1 = new SyncTransformOperation(this.Owner.CacheTrans);
		var op2 = new PlayerStopOperation();
		var op3 = new PlayerStartAttackOperation();
		this.Owner.Operator.ExecuteOperations( op1, op2, op3 );
	}
	
	private IEnumerator _Attack(StageObjectBase mainTarget, System.Action completionHandler) {
		this.Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("AttackWait"), true);
		this.Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), true);
		this.Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);
		
		this.PlayAttackVoice();
		
		if( EffectPlayer ) {
			this.EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.WeaponTrail).Begin();
		}

		yield return this.WaitUntil( () => {
			AnimatorStateInfo state = this.Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0);
			// The modulo makes the 0.54 threshold apply within any loop of the attack animation,
			// not only the first.
			return state.tagHash == AnimatorHashes.GetHash("ATTACK") && state.normalizedTime % 1.0f >= 0.54f;
		});
		
		//SE
		Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Player_AttackRod);
		var targets = new HashSet<StageObjectBase>(this._fanArea.StageObjectsIntersectsWith().Existing().Alive()
			.Where( stageObj =>
				stageObj.gameObject.activeInHierarchy &&
				stageObj.PlayerType != this.Owner.PlayerType &&
				!stageObj.IsFlying
		));
		targets.Remove(this.Owner);
		
		this.Owner.CameraController.UpdateCameraTargets(targets);
		
		if( EffectPlayer ) {
			EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.WeaponTrail).End();
			EffectPlayer.PlayEffectOneShot( GetRodAttackEffectID(WeaponSettings.WeaponLevel), Vector3.zero);
		}
		int prevComboCount = 0;
		if( ComboCounter ) {
			prevComboCount = ComboCounter.ComboCount;
			// The combo rises by the number of targets; with no targets, nothing is added, but
			// HitCountEffect still runs.
			for( int i=0; i<targets.Count; i++ ) {
				ComboCounter.AddComboCount(1);
			}
		}
		int attack = Mathf.RoundToInt(this.Owner.GetStats().AttackPowers.ElementAtOrDefault(0));
		foreach( var target in targets.ToArray() ) {
			if( target is CharacterBase ) {
				CharacterBase character = (CharacterBase)target;
				var damage = this.Owner.CreateDamageOperation(character, attack, null, 3.0f, 0.8f);
				character.Operator.ExecuteOperations(damage);
			} else if( target is StageGimmickBase ) {
				StageGimmickBase gimmick = (StageGimmickBase)target;
				var final_damage = gimmick.DamageWithAttack(this.Owner,attack,dry_run:true);
				var damage = gimmick.CreateaDamageOperation( this.Owner, final_damage );
				gimmick.Operator.ExecuteOperations(damage);
			}
			if( EffectPlayer ) {
				EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.RodHit, target.CacheTrans.position);
				//文字エフェクト
				EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.RodHitMoji, target.CacheTrans.position);
			}
		}
		if( ComboCounter ) {
			GUIManager.GetMenu<Menu_FaceInGame>().HitCountEffect( prevComboCount, ComboCounter.ComboCount );
		}

		yield return this.WaitUntil( () => {
			AnimatorStateInfo state = this.Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0);
			// Unlike the first wait, there is no modulo, so this needs the animation to reach the
			// end of its first full play.
			return state.tagHash == AnimatorHashes.GetHash("ATTACK") && state.normalizedTime >= 1.0f;
		});
		
		this.Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);
		this.Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("AttackWait"), false);
		
		// Called only after both attack flags are cleared.
		this.FinishAttack();
	}
	
	
	
	private static WeaponAttackEffectID GetRodAttackEffectID( WeaponLevel weaponLevel ) {
		switch( weaponLevel ){
		case WeaponLevel.High:
			return WeaponAttackEffectID.RodAttackLevel3;
		case WeaponLevel.Middle:
			return WeaponAttackEffectID.RodAttackLevel2;
		default:
			return WeaponAttackEffectID.RodAttackLevel1;
		}
	}
}
