/*
 * Runs one hammer swing as a coroutine. It waits until the ATTACK-tagged state is 54% through,
 * then damages every living, active opponent inside a sphere ahead of the owner whose radius grows
 * with weapon level. Allied players caught in the sphere who already have a combo get a combo-link
 * operation and join the camera targets. The hit normal is ignored, no rebound is started, and the
 * swing ends through FinishAttack rather than the completion handler.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// 幅広い範囲へ攻撃が出来るハンマー
/// </summary>
public class HammerAttackState : WeaponAttackState
{
	//
	// 定数
	//

	private const float ATTACK_POINT_OFFSET = 1.5f;

	/// <summary>
	/// 武器レベルごとに攻撃範囲を設定する
	/// </summary>
	private static float GetAttackRadius(WeaponLevel weaponLevel)
	{
		// Low and any level not listed give 4, Middle gives 4.5 and High gives 5.
		switch (weaponLevel)
		{
			case WeaponLevel.High: return 5f;
			case WeaponLevel.Middle: return 4.5f;
			case WeaponLevel.Low: default: return 4f;
		}
	}

	protected override void Attack(
		StageObjectBase mainTarget,
		Vector3 hitNormal,
		System.Action completionHandler)
	{
		StartCoroutine(_Attack(mainTarget, completionHandler));
	}

	/// <summary>
	/// Replaces the base handling of a stop while running with a synced stop, followed by the start
	/// of an attack, executed in that order.
	/// </summary>
	protected override void OnRunningStop()
	{
		////ここは完全に気分
		var sync = new SyncTransformOperation(Owner.CacheTrans);
		var oper1 = new PlayerStopOperation();
		var oper2 = new PlayerStartAttackOperation();
		Owner.Operator.ExecuteOperations(sync, oper1, oper2);
	}

	//走りつつダルダル
	private IEnumerator _Attack(StageObjectBase mainTarget, System.Action completionHandler)
	{
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("AttackWait"), true);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), true);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);

		if (EffectPlayer)
		{
			EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.WeaponTrail).Begin();
		}

		PlayAttackVoice();

		yield return UnityUtils.WaitUntil(this, () =>
			{
				var info = Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0);
				return info.tagHash == AnimatorHashes.GetHash("ATTACK")
					&& info.normalizedTime % 1f >= 0.54f;
			});

		Sphere sphere = default(Sphere);
		// The center uses the owner's position and facing at the hit point, not at the start of
		// the swing.
		sphere.center = Owner.CacheTrans.position + Owner.CacheTrans.forward * ATTACK_POINT_OFFSET;
		sphere.radius = GetAttackRadius(WeaponSettings.WeaponLevel);

		if (EffectPlayer)
		{
			EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.WeaponTrail).End();
		}
		if (EffectPlayer)
		{
			EffectPlayer.PlayEffectOneShot(
				GetHammerAttackEffectID(WeaponSettings.WeaponLevel),
				sphere.center);
			//ハンマー演舞時の漢字エフェクト
			EffectPlayer.PlayEffectOneShot(
				WeaponAttackEffectID.HammerHitMoji,
				sphere.center);
		}
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackHummer);

		var hitStageObjects = StageObjectUtils
			.Alive(UnityUtils.Existing(StageObjectUtils.StageObjectsIntersectsWith(sphere)))
			.ToArray();

		var targets = StageObjectUtils.Opponents(hitStageObjects, Owner)
			.Where(stageObj => stageObj.gameObject.activeInHierarchy)
			.ToArray();

		// Only other active players whose own ComboCounter shows at least one hit are linked;
		// allies without a ComboCounter are skipped.
		var otherPlayers = StageObjectUtils.Allies(hitStageObjects, Owner)
			.OfType<Player>()
			.Where(ally => ally != Owner)
			.Where(ally => ally.gameObject.activeInHierarchy)
			.Select(ally => new
			{
				ally,
				comboCounter = ally.GetComponent<ComboCounter>()
			})
			.Where(a => a.comboCounter && a.comboCounter.ComboCount >= 1)
			.Select(a => a.ally)
			.ToArray();

		int prevComboCount = 0;

		if (ComboCounter)
		{
			prevComboCount = ComboCounter.ComboCount;

			// Adds one per opponent before any damage is dealt, so three opponents raise the count
			// by 3; with no ComboCounter nothing is counted.
			for (int i = 0; i < targets.Length; i++)
			{
				ComboCounter.AddComboCount(1);
			}
		}

		foreach (var target in targets)
		{
			// Reassigned for each target, so the move direction ends up facing the last target in
			// the array.
			Owner.Move.MoveDir = StageObjectUtils.DirectionForTarget(Owner, target);

			float distance = (target.CacheTrans.position - sphere.center).magnitude;
			// Closer targets take more. At distance 2 in a radius-4 sphere the lerp factor is 0.5,
			// so the multiplier is 0.75; the center gives 1.0, and at or beyond the radius it is
			// 0.5.
			float attackMultiplier = Mathf.Lerp(0.5f, 1f, 1f - Mathf.Clamp01(distance / sphere.radius));

			// 武器の攻撃力を設定する
			BattleCharacterStats stats = Owner.GetStats();

			int attack = Mathf.RoundToInt(stats.AttackPowers[0] * attackMultiplier);

			if (target is CharacterBase)
			{
				var character = (CharacterBase)target;
				// Characters get knock-back speed 5 for 0.8 seconds.
				var damage = Owner.CreateDamageOperation(character, attack, null, 5f, 0.8f);
				character.Operator.ExecuteOperations(damage);
			}
			else if (target is StageGimmickBase)
			{
				var gimmick = (StageGimmickBase)target;
				var finalDamage = gimmick.DamageWithAttack(Owner, attack, true);

				var damage = gimmick.CreateaDamageOperation(Owner, finalDamage);
				gimmick.Operator.ExecuteOperations(damage);
			}

			if (EffectPlayer)
			{
				EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.HammerHit, target.CacheTrans.position);
			}
		}

		Owner.CameraController.UpdateCameraTargets(targets.Concat(otherPlayers));

		foreach (var player in otherPlayers)
		{
			Owner.Operator.ExecuteOperations(
				new PlayerStartComboLinkOperation()
				{
					NewDirection = Owner.CacheTrans.forward,
					HitCharaId = player.Id,
				});
		}

		if (ComboCounter)
		{
			// The half-second delay before the hit count animation also delays the wait for the
			// animation to end.
			yield return new WaitForSeconds(0.5f);

			GUIManager.GetMenu<Menu_FaceInGame>().HitCountEffect(prevComboCount, ComboCounter.ComboCount);
		}

		yield return UnityUtils.WaitUntil(this, () =>
			{
				var info = Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0);
				return info.tagHash == AnimatorHashes.GetHash("ATTACK") && info.normalizedTime >= 1f;
			});

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);

		FinishAttack();
	}

	private static WeaponAttackEffectID GetHammerAttackEffectID(WeaponLevel weaponLevel)
	{
		switch (weaponLevel)
		{
			case WeaponLevel.High:
				return WeaponAttackEffectID.HammerAttackLevel3;
			case WeaponLevel.Middle:
				return WeaponAttackEffectID.HammerAttackLevel2;
			case WeaponLevel.Low:
			default:
				return WeaponAttackEffectID.HammerAttackLevel1;
		}
	}
}
