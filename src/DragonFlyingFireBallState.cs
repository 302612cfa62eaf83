/*
 * Runs the dragon's flying fireball attack as one state. On entry it recoils away from a randomly
 * chosen living player, rises and falls along a fixed height curve, and turns back toward that
 * player. It then lands and, during the roar animation, throws seven fireballs that damage
 * characters where they land. OnEnter registers every later step as a predicate-gated callback, so
 * the phases are chained by flight progress and animator tags rather than by direct calls. The
 * seeded _random is shared by the target choice and the fireball offsets, and OnExit clears it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class DragonFlyingFireBallState : State<CharacterBase> {
	/// <summary>
	/// Height profile sampled by Fly. Only the x component is used, scaled by 5, so the dragon
	/// peaks at 5 units and is back at 0 when progress reaches 1.
	/// </summary>
	private static readonly Vector3[] _tweenPath = new Vector3[]{
		Vector3.one * 0.0f, Vector3.one * 0.8f, Vector3.one * 1.0f, Vector3.one * 0.8f, Vector3.one * 0.6f, Vector3.one * 0.0f
	};

	/// <summary>
	/// Set by DragonFireBallOperation before the state change. The same seed reproduces the same
	/// chosen player and the same fireball scatter, as long as the random draws stay in the same
	/// order.
	/// </summary>
	public int RandomSeed;

	private System.Random _random;
	/// <summary>
	/// Runs from 0 to 1 over the flight. Fly advances it, and the turn and landing callbacks poll
	/// it.
	/// </summary>
	private float _flyingProgress;

	public Dragon Owner {
		get { return (Dragon)base.Owner; }
	}

	public override void OnEnter()
	{
		// Re-created on each entry, so one attack's draws do not depend on earlier attacks.
		this._random = new System.Random(RandomSeed);

		// ドラゴンとプレイヤー全員にカメラを写す //
		var targets = new List<CharacterBase>();
		targets.Add(this.Owner);
		targets.AddRange(StageObjectManager.I.NonReservePlayers.Alive().Cast<CharacterBase>());
		Owner.CameraController.UpdateCameraTargets(targets.ToArray());

		// 飛行中の炎弾攻撃 //
		this._flyingProgress = 0.0f;

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("FireBall"), true);

		// 反動を利用して後ろに飛ぶ //
		Vector3 direction = -StageObjectUtils.DirectionForTarget(Owner, StageObjectManager.I.NonReservePlayers.Alive().Choose(this._random));
		Owner.StopRigidbody();
		Owner.UnfreezeRigidbody();
		var knockBackParams = new Hashtable();
		knockBackParams["name"] = "knock_back";
		knockBackParams["from"] = 10.0f;
		knockBackParams["to"] = 0.0f;
		knockBackParams["time"] = 1.5f;
		// iTween eases the speed from 10 to 0 over 1.5 s, and this callback writes it straight
		// into the rigidbody velocity. This is why the rigidbody is unfrozen just above.
		knockBackParams["onupdate"] = (Action<float>) (currentSpeed => {
			Owner.CacheRigidbody.velocity = direction * currentSpeed;
		});
		knockBackParams["easetype"] = iTween.EaseType.easeInOutQuart;
		iTween.ValueTo(this.Owner.gameObject, knockBackParams);

		// 飛び始め離陸シーン //
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Fly"), true);
		// Fires the take-off shockwave once the animator reaches the FLYING_FLAP tag.
		this.InvokeAfterCoroutine(this.WaitUntil(() => {
			return Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("FLYING_FLAP");
		}), this.Shockwave1);

		// 飛行中 //
		this.InvokeWhile(() => {
			return this._flyingProgress < 1.0f;
		}, this.Fly);

		// 少し上昇したらプレイヤーの方を向く //
		this.InvokeAfterCoroutine(this.WaitUntil(() => {
			return this._flyingProgress >= 0.4f;
		}), () => {
			// At 40% of the flight the dragon turns over 0.5 to face along -direction, back toward
			// the chosen player.
			Owner.RotateTo(Quaternion.LookRotation(-direction), 0.5f);
		});

		// 飛行が終わったら着陸とブレスの処理 //
		this.InvokeAfterCoroutine(this.WaitUntil(() => {
			return this._flyingProgress >= 1.0f;
		}), () => {
			// The three waiters below are registered only after the flight ends, so none of them
			// can fire mid-air.
			Owner.StopRigidbody();
			Owner.FreezeRigidbody();

			// 着陸時の衝撃 //
			this.InvokeAfterCoroutine(this.WaitUntil(() => {
				return Owner.CacheTrans.position.y <= 1.5f;
			}), this.Shockwave2);

			// ブレス中の火炎弾発射 //
			this.InvokeAfterCoroutine(this.WaitUntil(() => {
				var aniInfo = Owner.Animation.AnimatorStateInfo;
				// Fireballs are thrown once the ROAR animation is 40% through.
				return aniInfo.tagHash == AnimatorHashes.GetHash("ROAR") && aniInfo.normalizedTime >= 0.4f;
			}), this.FireBall);

			// IDLEになったら終了 //
			this.InvokeAfterCoroutine(this.WaitUntil(() => {
				return Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("IDLE");
			}), this.Finish);
		});

		//　カメラが動くエリアを設定 //
		if(Owner.CameraController) {
			Owner.CameraController.StartDolly();
		}
	}

	public override void OnExit()
	{
		// Clears the generator and undoes the rigidbody and FireBall animator changes. The Fly
		// bool is cleared earlier, in Shockwave2, on landing.
		this._random = null;
		Owner.StopRigidbody();
		Owner.FreezeRigidbody();
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("FireBall"), false);

		//　カメラが動くエリアを設定 //
		if(Owner.CameraController) {
			Owner.CameraController.StopDolly();
		}
	}

	// 飛び始め時の衝撃 //
	private void Shockwave1()
	{
		Owner.Shockwave(true);
	}

	// 飛行中 //
	private void Fly()
	{
		// For example, at 60 fps each frame adds about 0.0167. Clamp01 holds progress at exactly
		// 1, so the ≥ 1 checks are met.
		this._flyingProgress += (1.0f * Time.deltaTime);
		this._flyingProgress = Mathf.Clamp01(this._flyingProgress);

		// Only y is replaced; x and z keep following the rigidbody's recoil velocity.
		Owner.CacheTrans.position = Owner.CacheTrans.position.YReplacedBy(iTween.PointOnPath(_tweenPath, this._flyingProgress).x * 5.0f);
	}

	// 宙返り終了時の衝撃 //
	private void Shockwave2()
	{
		Owner.Shockwave(false);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Fly"), false);
	}

	// 炎弾発射 //
	private void FireBall()
	{
		// Seven shots fire at 0, 0.1 … 0.6 s. Each one reads the dragon's pose at its own firing
		// time.
		for(int i = 0; i < 7; i++) {
			this.InvokeAfterSeconds(i * 0.1f, () => {
				// The target lies on the ground plane, 8 to 16 units ahead and up to 5 units to
				// either side. Each shot draws three random numbers in this order.
				Vector3 target = Owner.CacheTrans.position.ProjectOnPlane(Vector3.up);
				target += (Owner.CacheTrans.forward * this._random.NextFloat(8.0f, 16.0f));
				target += (Owner.CacheTrans.right * this._random.NextFloat(-5.0f, 5.0f));

				var points = new List<Vector3>();
				points.Add(Owner.Head.position);
				points.Add(Vector3.Lerp(Owner.Head.position, target, 0.25f));
				// The middle control point is lifted 2 units and pushed up to 3 units sideways, so
				// the shots arc and fan out.
				points.Add(Vector3.Lerp(Owner.Head.position, target, 0.5f) + Owner.CacheTrans.up * 2.0f + Owner.CacheTrans.right * this._random.NextFloat(-3.0f, 3.0f));
				points.Add(target);

				var curve = new BezierCurve(points.ToArray());

				EffectBase effect = Owner.EffectPlayer.PlayEffect("FIRE_BALL_TRAIL");
				effect.transform.position = Owner.Head.position;

				var curveParams = new Hashtable();
				curveParams.Add("from", 0.0f);
				curveParams.Add("to", 1.0f);
				curveParams.Add("time", 0.5f);
				curveParams.Add("easetype", iTween.EaseType.linear);
				// A linear tween over 0.5 s carries the trail along the Bezier curve from the head
				// (t=0) to the target (t=1).
				curveParams.Add("onupdate", (Action<float>)(t => {
					effect.transform.position = curve.Evaluate(t);
				}));
				curveParams.Add("oncomplete", (Action)(() => {
					Owner.EffectPlayer.StopEffect(effect);

					// エフェクト //
					Owner.EffectPlayer.PlayEffectOneShot("FIRE_BALL_EXPLOSION", target);

					// 魔法円状にダメージ //
					var magicCircle = new Sphere(target, 2.0f);
					// Hits characters within 2 units of the landing point that pass the Friends
					// filter. Power is entry 0 of AttackPowers, or 0 if the array is empty.
					var targets = StageObjectUtils.StageObjectsIntersectsWith(magicCircle).OfType<CharacterBase>().Friends<CharacterBase>();
					foreach(var t in targets) {
						AttackInfo attackInfo = new AttackInfo() {
							Attack = Owner.Parameter.AttackPowers.ElementAtOrDefault<int>(0),
							Attributes = AttackAttributes.Fire,
						};
						DirectDamageOperation attackOperation = Owner.CreateDamageOperation(t, attackInfo, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE, 0.0f, 0.0f);
						t.Operator.ExecuteOperations(attackOperation);
					}
				}));
				iTween.ValueTo(this.gameObject, curveParams);
			});
		}
	}

	private void Finish()
	{
		// Finishes the turn first, then returns the dragon to WAIT.
		Owner.Operator.ExecuteOperations(new FinishTurnOperation());
		Owner.State.Change(Logic_Character_State.STATE.WAIT);
	}
}
