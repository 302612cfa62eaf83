/*
 * Runs the plant's skill-attack turn as a coroutine started on entry. If the plant already holds
 * prey, it issues a spit-up whose coroutine later sets WAIT and finishes the turn. Otherwise it
 * grabs the target PlantOperator set if that target is in range, waits briefly if it is out of
 * range, or waits one frame if there is no target, and then sets WAIT and finishes the turn
 * itself. OnExit turns the neck back to face forward.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// プラントのスキル攻撃ステート
/// </summary>
public class State_Plant_SkillAttack : State_Monster_SkillAttack
{
	public Plant Owner { get { return (Plant)base.Owner; } }

	private const float KNOCK_BACK_SPEED    = 0;
	private const float KNOCK_BACK_DURATION = 0;

	public override void OnEnter()
	{
		MainLogic();
	}

	public override void OnExit()
	{
		// 首を少し戻す
		Logic_Plant_Animation animation = Owner.Animation;
		animation.RotateNeck(animation.NeckDirVector, Owner.CacheTrans.forward, () => animation.RotationNeck = false);

		base.OnExit();
	}

	public override void MainLogic()
	{
		StartCoroutine(OnEnterImpl());
	}
	
	private CharacterBase _nearestTarget = null;
	public CharacterBase NearestTarget {get {return _nearestTarget;}}
	public void SetNearestTarget(CharacterBase nearestTarget)
	{
		_nearestTarget = nearestTarget;
	}
	
	private bool _InRange = false;
	public bool InRange {get {return _InRange;}}
	public void SetInRange(bool inRange)
	{
		_InRange = inRange;
	}

	/// <summary>
	/// OnEnter処理
	/// </summary>
	private IEnumerator OnEnterImpl()
	{
		Owner.Animation.EndEating();
		
		if(Owner.Status.EatingTarget)
		{
			// The spit point and dry-run damage are fixed at this moment. The hit effect runs on
			// the held character's operator, while the spit-up runs on the plant's.
			PlantSpitUpOperation spitUpOperation = Owner.CreateSpitUpOperation();
			HitEffectOperation hitEffectOperation = Owner.Effect.CreateHitEffectParameter();
			Owner.Operator.ExecuteOperations(
			new Operation[]{
				spitUpOperation,
			});
			Owner.Status.EatingTarget.Operator.ExecuteOperations(
			new Operation[]{
				hitEffectOperation,
			});
		}
		else
		{
			if(NearestTarget)
			{
				if(InRange)
				{
					// Both sides are marked: the plant stores the prey and the prey stores the
					// plant's Id. SpitUpTargetImpl resets both.
					Owner.Status.EatingTarget = _nearestTarget;
					Owner.Status.EatingTarget.Status.EaterId = Owner.Id;
					
					// あーん音を鳴らす
					AIUtil.InvokeAfterSeconds(
						this.Owner,
						()=>{
							Owner.Sound.EatSE();
						},
						1.1f
					);
					
					// つるでつまむアニメーションを再生(このタイミングでステートが変わるので、あーんはできない)
					yield return Owner.Animation.PlayVineAttack(Owner.Status.EatingTarget,true,target=>{
						// ターゲットがまだ生きているなら
						if(!Owner.Status.EatingTarget.Status.IsDie)
						{
							// 食べモーションを開始する
							Owner.Animation.BeginEating();
						}
					});

					// 死んでいたならターゲットを吐き出す
					if(Owner.Status.EatingTarget.Status.IsDie)
					{
						// A target that died during the grab is released at once with zero damage,
						// which clears EatingTarget before the turn ends.
						yield return Owner.SpitUpTarget();
					}
				}
				else
				{
					// 短い待機
					yield return new WaitForSeconds(0.5f);
				}
			}
			// 獲物も敵もいない
			else
			{
				yield return null;	// 早めに返すために一応コルーチンに。が、バグ回避のため一フレーム待機してから返ってくる。
			}
			
			// ステートを待機状態に
			Owner.State.Change(Logic_Character_State.STATE.WAIT);
			// ターンを終了したと報告する。
			Owner.Operator.ExecuteOperations(
			new Operation[]{
				new FinishTurnOperation()
			});
		}
	}
}
