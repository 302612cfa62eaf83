/*
 * Runs one sword swing as a coroutine. It turns the owner toward the main target and picks one of
 * three attack animations from a running count. At the animation's hit point it damages every
 * living, active opponent inside a fan-shaped area, plus the main target. It then waits for the
 * animation to end, calls the completion handler and starts a rebound. _attackCount is reset on
 * each OnEnter, and the fan area comes from the factory set up in Awake and is read through
 * FanArea.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 剣状態、攻撃状態
/// </summary>
public class BladeAttackState : WeaponAttackState
{
	//
	//構造体、クラス、列挙型
	//
	private static Logger _logger = Logging.GetLogger("root.weapon-attack.blade");

	private const float ATTACK_RADIUS = 1.5f;
	private const float MIN_ATTACK_MULTIPLIER = 0.5f;
	private const float MAX_ATTACK_MULTIPLIER = 1.0f;
	private const float FORWARD_TURNING_REBOUND_SPEED = 16f;
	private const float BACKWARD_TURNING_REBOUND_SPEED = 12f;
	private const float KNOCK_BACK_REBOUND_DURATION = 0.8f;

	//
	//メンバ変数
	//

	private int _attackCount;

	private ObjectCache<FanArea> _fanArea;

	//
	//プロパティ
	//

	private FanArea FanArea { get { return _fanArea.Get(); } }

	//
	//通常関数
	//

	public BladeAttackState()
	{

	}

	#region メッセージハンドラ

	public override void OnEnter()
	{
		base.OnEnter();

		// Restarts the count that picks the special motions, so multiples of 3 and 5 are counted
		// from entering this state.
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

	private void Awake()
	{
		_fanArea = new ObjectCache<FanArea>(() => {
			var area = AIUtil.CreateFanArea(Owner);
			area.Radius = ATTACK_RADIUS;
			area.CentralAngle = 225f;
			area.Hide();
			return area;
		});
	}

	private IEnumerator _Attack(
		StageObjectBase mainTarget,
		Vector3 hitNormal,
		System.Action completionHandler)
	{
		// With no main target the swing ends at once through FinishAttack, and the completion
		// handler is never called.
		if (!mainTarget)
		{
			Debug.LogError("BladeAttack's main target is null!", this);
			FinishAttack();
			yield break;
		}

		// Captured before LookAt so the rebound reflects the owner's facing before the swing, not
		// the direction it turns to.
		var prevForward = Owner.CacheTrans.forward;


		Owner.StopRigidbody();
		Owner.FreezeRigidbody();

		var attackDir = mainTarget.CacheTrans.position;
		attackDir.y = 0f;
		Owner.CacheTrans.LookAt(attackDir);

		// ３回に１回、５回に１回殺陣専用モーションへ強制遷移
		_attackCount++;
		string animStateTag;
		// The multiple-of-3 test comes first, so a count divisible by both picks ATTACK2: 15 gives
		// ATTACK2, 5 and 10 give ATTACK3, and 1, 2 and 4 give ATTACK1.
		if (_attackCount % 3 == 0)
		{
			Owner.CacheAnimator.SetInteger(AnimatorHashes.GetHash("AttackType"), 2);
			animStateTag = "ATTACK2";
		}
		else if (_attackCount % 5 == 0)
		{
			Owner.CacheAnimator.SetInteger(AnimatorHashes.GetHash("AttackType"), 3);
			animStateTag = "ATTACK3";
		}
		else
		{
			Owner.CacheAnimator.SetInteger(AnimatorHashes.GetHash("AttackType"), 1);
			animStateTag = "ATTACK1";
		}
		float normalizedTimeThreshold = 0.7f;
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("AttackWait"), true);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), true);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);

		PlayAttackVoice();

		if (EffectPlayer)
		{
			EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.WeaponTrail).Begin();
		}

		// Waits until the chosen tagged state is current and its fractional progress reaches 0.7;
		// taking the remainder lets the test pass on any loop of the state.
		yield return UnityUtils.WaitUntil(this, () =>
			{
				var info = Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0);
				return info.tagHash == AnimatorHashes.GetHash(animStateTag)
					&& info.normalizedTime % 1f >= normalizedTimeThreshold;
			});
		if (EffectPlayer)
		{
			EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.WeaponTrail).End();
			EffectPlayer.PlayEffectOneShot(GetBladeAttackEffectID(WeaponSettings.WeaponLevel), Owner.CacheTrans.position);
		}

		int prevComboCount = 0;
		if (ComboCounter)
		{
			prevComboCount = ComboCounter.ComboCount;
		}

		// The HashSet holds each object once, so the main target is hit exactly once even if it
		// also lies in the fan. Because it is added after the filters, it is hit even when it is
		// outside the fan or on the owner's side.
		var hitStageObjects = new HashSet<StageObjectBase>(
			StageObjectUtils.Alive(UnityUtils.Existing(AIUtil.StageObjectsIntersectsWith(FanArea)))
				.Where(obj => obj.gameObject.activeInHierarchy)
				.Where(obj => obj.PlayerType != Owner.PlayerType)
				.ToArray());

		hitStageObjects.Add(mainTarget);

		foreach (var target in hitStageObjects)
		{
			_logger.LogDebug(
				"The character `{0}' attacks with a blade to `{1}'.",
				Owner, target
			);

			// ここでコンボカウント足しつつ
			if (ComboCounter)
			{
				ComboCounter.AddComboCount(1);
			}

			float distance = StageObjectUtils.DistanceFromTarget(Owner, target);

			// Damage grows with distance. At 0.75 units the ratio is 0.5 and the multiplier is
			// 0.75, so attack power 100 deals 75. At 1.5 units or more it clamps to 1.0, and at
			// zero distance it is 0.5.
			float ratio = distance / ATTACK_RADIUS;
			float attackMultiplier = Mathf.Lerp(MIN_ATTACK_MULTIPLIER, MAX_ATTACK_MULTIPLIER, Mathf.Clamp01(ratio));

			// 1番目の攻撃力を参照します
			BattleCharacterStats stats = Owner.GetStats();

			int attack = Mathf.RoundToInt(stats.AttackPowers[0] * attackMultiplier);
			if (target is CharacterBase)
			{
				var character = (CharacterBase)target;
				var damage = Owner.CreateDamageOperation(character, attack, null, 3f, KNOCK_BACK_REBOUND_DURATION);
				character.Operator.ExecuteOperations(damage);
			}
			else if (target is StageGimmickBase)
			{
				var gimmick = (StageGimmickBase)target;
				var finalDamage = gimmick.DamageWithAttack(Owner, attack, true);

				var damage = gimmick.CreateaDamageOperation(Owner, finalDamage);
				gimmick.Operator.ExecuteOperations(damage);
			}
		}

		if (EffectPlayer)
		{
			// The set always holds at least the main target, so the middle point is taken over one
			// or more positions.
			EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.BladeHit, GeometryUtils.GetMiddlePoint(hitStageObjects.Select(t => t.CacheTrans.position).ToArray()));
			EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.BladeHitMoji, GeometryUtils.GetMiddlePoint(hitStageObjects.Select(t => t.CacheTrans.position).ToArray()));

		}


		// とりあえず剣攻撃効果音流しとく
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackCut);

		if (ComboCounter)
		{
			GUIManager.GetMenu<Menu_FaceInGame>().HitCountEffect(prevComboCount, ComboCounter.ComboCount);
		}

		Owner.CameraController.UpdateCameraTargets(hitStageObjects);

		// Here the raw normalizedTime must reach 1, so this waits until the tagged state has
		// played through at least once.
		yield return UnityUtils.WaitUntil(this, () =>
			{
				var info = Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0);
				return info.tagHash == AnimatorHashes.GetHash(animStateTag)
					&& info.normalizedTime >= 1f;
			});

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);

		completionHandler();

		var hitnormal_xz = new Vector3(hitNormal.x, 0f, hitNormal.z);
		var dir = Owner.CalculateReflectedDirection(prevForward, hitnormal_xz, mainTarget);
		// A negative dot product means the reflected direction points against the pre-swing
		// facing, which picks the slower backward speed of 12 instead of 16.
		bool reboundsBackward = Vector3.Dot(prevForward, dir) < 0f;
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
	private static WeaponAttackEffectID GetBladeAttackEffectID(WeaponLevel weaponLevel)
	{
		switch (weaponLevel)
		{
			case WeaponLevel.High:
				return WeaponAttackEffectID.BladeAttackLevel3;
			case WeaponLevel.Middle:
				return WeaponAttackEffectID.BladeAttackLevel2;
			case WeaponLevel.Low:
			default:
				return WeaponAttackEffectID.BladeAttackLevel1;
		}
	}

}
