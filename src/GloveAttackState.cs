/*
 * Runs a glove attack as a coroutine that times its hits with fixed waits rather than animation
 * progress. Each attack is two hits, or three on every third attack counted from OnEnter. Each hit
 * calls DealDamage on the main target only, then plays an effect, adds one to the combo count and
 * plays a sound. After the last hit it clears the Attack flag, calls the completion handler and
 * starts a rebound along a direction reflected off the hit normal.
 */
using System;
using System.Collections;
using UnityEngine;


public class GloveAttackState : WeaponAttackState
{
	//
	//構造体、クラス、列挙型
	//

	private const float FORWARD_TURNING_REBOUND_SPEED = 16f;
	private const float BACKWARD_TURNING_REBOUND_SPEED = 10f;
	private const float KNOCK_BACK_REBOUND_DURATION = 0.8f;

	//
	//メンバ変数
	//

	// 3回攻撃を1サイクルとする
	private int _attackCount;

	#region メッセージハンドラ

	public override void OnEnter()
	{
		base.OnEnter();

		// Resetting to zero on each state entry makes the third, sixth and later multiples of
		// three the three-hit finishers.
		_attackCount = 0;
	}

	#endregion

	protected override void Attack(
		StageObjectBase mainTarget,
		Vector3 hitNormal,
		System.Action completionHandler)
	{
		StartCoroutine(_Attack(mainTarget, hitNormal, completionHandler));
	}

	private IEnumerator _Attack(
		StageObjectBase mainTarget,
		Vector3 hitNormal,
		System.Action completionHandler)
	{
		// Without a target the attack ends through FinishAttack and the completion handler is
		// never called.
		if (!mainTarget)
		{
			Debug.LogError("GloveAttack's main target is null!", this);
			FinishAttack();
			yield break;
		}

		// Read before LookAt; the rebound later reflects this pre-attack facing.
		var forward = Owner.CacheTrans.forward;

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("AttackWait"), true);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), true);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);

		var target_pos_xz = mainTarget.CacheTrans.position;
		target_pos_xz.y = 0f;
		Owner.CacheTrans.LookAt(target_pos_xz);

		// ２回攻撃は通常、３回攻撃は必殺
		_attackCount++;
		bool specialAttack = (_attackCount % 3 == 0);
		if (specialAttack)
		{
			Owner.CacheAnimator.SetInteger(AnimatorHashes.GetHash("AttackType"), 2);
		}
		else
		{
			Owner.CacheAnimator.SetInteger(AnimatorHashes.GetHash("AttackType"), 1);
		}
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);

		PlayAttackVoice();

		// The first hit lands 0.1 seconds in. hitPos is taken here and reused for every swing
		// effect, even if the target moves.
		yield return new WaitForSeconds(0.1f);

		var hitPos = mainTarget.CacheTrans.position;

		//該当キャラ（プレイヤーCPU問わず）に対して攻撃
		DealDamage(mainTarget, false);

		int prevComboCount = 0;
		if (EffectPlayer)
		{
			EffectPlayer.PlayEffectOneShot(GetGloveAttackEffectID(WeaponSettings.WeaponLevel), hitPos);
		}
		if (ComboCounter)
		{
			prevComboCount = ComboCounter.ComboCount;
			ComboCounter.AddComboCount(1);
		}


		//音
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackNuckle);

		Owner.CameraController.UpdateCameraTargets(new StageObjectBase[] { mainTarget });

		//コンボ数演出
		if (ComboCounter)
		{
			GUIManager.GetMenu<Menu_FaceInGame>().HitCountEffect(prevComboCount, ComboCounter.ComboCount);
		}

		// Timeline: a normal attack hits at 0.1 and 0.25 seconds and ends at 0.45; a finisher adds
		// a third hit at 0.5 and ends at 0.9 seconds.
		yield return new WaitForSeconds(0.15f);

		//攻撃を攻撃モーションの終了を待たずに2連撃or3連撃

		//該当キャラ（プレイヤーCPU問わず）に対して攻撃
		DealDamage(mainTarget, !specialAttack);
		//対象をロックオンするにはＸＺ平面の方向に移動方向を合わせる

		if (mainTarget)
		{
			// The move direction is only re-aimed while the target still exists.
			Owner.Move.MoveDir = StageObjectUtils.DirectionForTarget(Owner, mainTarget);
		}

		if (EffectPlayer)
		{
			EffectPlayer.PlayEffectOneShot(GetGloveAttackEffectID(WeaponSettings.WeaponLevel), hitPos);
		}
		if (ComboCounter)
		{
			// prevComboCount is overwritten before each increment, so the final HitCountEffect
			// animates only the last hit's step, e.g. 5 to 6 rather than 4 to 6.
			prevComboCount = ComboCounter.ComboCount;
			ComboCounter.AddComboCount(1);
		}

		//音
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackNuckle);


		// On a finisher the second hit has no knock-back and the third has it; on a normal attack
		// the second hit knocks back.
		if (specialAttack)
		{
			yield return new WaitForSeconds(0.25f);

			DealDamage(mainTarget, true);

			if (EffectPlayer)
			{
				EffectPlayer.PlayEffectOneShot(GetGloveAttackEffectID(WeaponSettings.WeaponLevel), hitPos);
			}
			if (ComboCounter)
			{
				prevComboCount = ComboCounter.ComboCount;
				ComboCounter.AddComboCount(1);
			}

			//音
			Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackNuckle);

			yield return new WaitForSeconds(0.2f);
		}

		//コンボ数演出
		if (ComboCounter)
		{
			GUIManager.GetMenu<Menu_FaceInGame>().HitCountEffect(prevComboCount, ComboCounter.ComboCount);
		}

		yield return new WaitForSeconds(0.2f);

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);

		completionHandler();

		var hitnormal_xz = new Vector3(hitNormal.x, 0f, hitNormal.z);
		var dir = Owner.CalculateReflectedDirection(forward, hitnormal_xz, mainTarget);
		// A negative dot product picks the backward rebound speed of 10, otherwise 16.
		bool reboundsBackward = Vector3.Dot(forward, dir) < 0f;
		float speed = reboundsBackward ? BACKWARD_TURNING_REBOUND_SPEED : FORWARD_TURNING_REBOUND_SPEED;

		var sync = new SyncTransformOperation(Owner.CacheTrans);
		var knockBackRebound = new PlayerStartKnockBackReboundOperation()
		{
			NewDirection = dir,
			NewSpeed = speed,
			Duration = KNOCK_BACK_REBOUND_DURATION,
			ReboundsBackward = reboundsBackward,
		};
		Owner.Operator.ExecuteOperations(sync, knockBackRebound);
	}

	/// <summary>
	/// Low and any level not listed fall back to the level 1 effect.
	/// </summary>
	private static WeaponAttackEffectID GetGloveAttackEffectID(WeaponLevel weaponLevel)
	{
		switch (weaponLevel)
		{
			case WeaponLevel.High:
				return WeaponAttackEffectID.GloveAttackLevel3;
			case WeaponLevel.Middle:
				return WeaponAttackEffectID.GloveAttackLevel2;
			case WeaponLevel.Low:
			default:
				return WeaponAttackEffectID.GloveAttackLevel1;
		}
	}

	/// <summary>
	/// Deals one hit to the target, or returns without effect if it no longer exists. knockBack
	/// chooses speed 3 for 0.8 seconds, or zero for both.
	/// </summary>
	private void DealDamage(StageObjectBase mainTarget, bool knockBack)
	{
		if (!mainTarget)
		{
			return;
		}

		// 1番目の攻撃力を参照します
		BattleCharacterStats stats = Owner.GetStats();

		// No distance multiplier applies here: attack power 100 deals 100 on every hit.
		int attack = Mathf.RoundToInt(stats.AttackPowers[0]);
		if (mainTarget is CharacterBase)
		{
			var character = (CharacterBase)mainTarget;
			var knockBackSpeed = knockBack ? 3f : 0f;
			var duration = knockBack ? KNOCK_BACK_REBOUND_DURATION : 0f;

			var damage = Owner.CreateDamageOperation(character, attack, null, knockBackSpeed, duration);
			character.Operator.ExecuteOperations(damage);
		}
		else if (mainTarget is StageGimmickBase)
		{
			var gimmick = (StageGimmickBase)mainTarget;
			var finalDamage = gimmick.DamageWithAttack(Owner, attack, true);

			var damage = gimmick.CreateaDamageOperation(Owner, finalDamage);
			gimmick.Operator.ExecuteOperations(damage);
		}

		if (EffectPlayer)
		{
			// A random unit vector flattened onto the ground plane scatters each hit effect up to
			// 1 unit sideways from the target.
			var hitPosition = mainTarget.CacheTrans.position + Vector3Utils.ProjectOnPlane(UnityEngine.Random.onUnitSphere * 1f, Vector3.up);
			EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.GloveHit, hitPosition);
			EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.GloveHitMoji, hitPosition);
		}		
	}
}
