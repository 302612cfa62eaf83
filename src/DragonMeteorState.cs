/*
 * Plays the dragon's meteor attack, driven by the METEOR animation. At 30% of it a breath effect
 * plays. At 50% three mini dragons and the preset meteors appear, and every living player takes
 * fire damage. The turn ends when the animator reaches METEOR_WAIT. RandomSeed and MeteorPositions
 * come from DragonMeteorOperation, which passes through DragonFlyingUpState first.
 */
using UnityEngine;
using System.Linq;
using System;

public class DragonMeteorState : State<CharacterBase> {
	public int RandomSeed;
	public Vector3[] MeteorPositions;

	public Dragon Owner {
		get { return (Dragon)base.Owner; }
	}

	public override void OnEnter()
	{
		base.OnEnter ();

		// カメラターゲット更新 //
		var targets = StageObjectManager.I.NonReserveCharacters.Alive().ToArray();
		// The camera follows every living non-reserve character, not only the players.
		Owner.CameraController.UpdateCameraTargets(targets); 
		Owner.CameraController.StartDolly();

		// 攻撃開始 //
		this.StartAttack(); 

		// メテオブレス発射 //
		this.InvokeAfterCoroutine(this.WaitUntil(() => {
			var aniInfo = Owner.Animation.AnimatorStateInfo;
			return aniInfo.tagHash == AnimatorHashes.GetHash("METEOR") && aniInfo.normalizedTime >= 0.3f;
		}), this.MeteorBreath);

		// メテオ設置 //
		this.InvokeAfterCoroutine(this.WaitUntil(() => {
			var aniInfo = Owner.Animation.AnimatorStateInfo;
			return aniInfo.tagHash == AnimatorHashes.GetHash("METEOR") && aniInfo.normalizedTime >= 0.5f;
		}), this.Meteor);

		// 終了 //
		this.InvokeAfterCoroutine(this.WaitUntil(() => {
			return Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("METEOR_WAIT");
		}), this.Finish);
	}

	private void StartAttack()
	{
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Meteor"), true);
	}
	
	private void MeteorBreath()
	{
		Owner.EffectPlayer.PlayEffectOneShot("METEOR_METEOR_BREATH", Owner.Nose.position);
	}
	
	private void Meteor()
	{
		// Created per call so placement can be reproduced from RandomSeed. Draws are consumed in
		// order: grid sampling, shuffle, mini dragon yaws, then meteor yaws. Reordering them
		// changes the outcome for the same seed.
		var random = new System.Random(RandomSeed);

		// プレイヤーの足場にミニドラゴン設置 //
		var miniDragonGroup = StageObjectManager.I.Groups.FirstOrDefault(g => g.GroupId == "MINI_DRAGON");
		// Reuses an existing MINI_DRAGON group so new mini dragons join any already on stage;
		// otherwise a new group is created.
		if(miniDragonGroup == null) {
			miniDragonGroup = new SpeedCounter.Group("MINI_DRAGON");
		}

		const int createCount = 3;
		// Shuffles the candidate grid points by sorting on random keys and keeps the first three.
		// If there are fewer candidates, fewer mini dragons appear.
		var piedStonePositions = AIUtil.GridPointsSpherePlacable(Stage.I, 1.0f, 1.5f, 1.0f, random).OrderBy<Vector3, int>(point => random.Next()).Take(createCount).ToArray();
		foreach(Vector3 position in piedStonePositions) {
			Vector3 p = position;

			Owner.EffectPlayer.PlayEffectOneShot("METEOR_DROP", p);

			// Mini dragon stats are fixed here in code.
			var miniDragonParam = ScriptableObject.CreateInstance<MiniDragonParameter>();
			miniDragonParam.CharaType = CHARA_TYPE.MINI_DRAGON;
			miniDragonParam.NameKeyString = Message.Ingame_msg.NAME_MINIDRAGON.ToString();
			miniDragonParam.Atb = 20;
			miniDragonParam.MaxHP = 500;
			miniDragonParam.Defense = 100;
			miniDragonParam.Level = 10;
			miniDragonParam.AttackPowers = new int[] {100, 100, 100};

			MiniDragon miniDragon = MiniDragon.CreateDynamically(miniDragonParam, p, Quaternion.identity);

			miniDragonGroup.AddMember(miniDragon.SpeedCounter);

			StageObjectManager.I.AddStageObject(miniDragon);

			// ランダムに向きを設定 //
			miniDragon.CacheTrans.rotation = Quaternion.AngleAxis(AIUtil.NextFloat(random, 0.0f, 360.0f), Vector3.up);
		}

		// メテオ設置 //
		foreach(Vector3 position in this.MeteorPositions) {
			Vector3 p = position;

			Owner.EffectPlayer.PlayEffectOneShot("METEOR_DROP", p);

			DragonMeteor meteor = DragonMeteor.Create(Owner);
			meteor.CacheTrans.position = p;

			StageObjectManager.I.AddStageObject(meteor);

			// ランダムに向きを設定 //
			meteor.CacheTrans.rotation = Quaternion.AngleAxis(AIUtil.NextFloat(random, 0.0f, 360.0f), Vector3.up);
		}

		// プレイヤーにダメージ //
		foreach(var player in StageObjectManager.I.NonReservePlayers.Alive()) {
			AttackInfo attackInfo = new AttackInfo() {
				Attack = Owner.Parameter.AttackPowers.ElementAtOrDefault<int>(1),
				Attributes = AttackAttributes.Fire,
			};
			DirectDamageOperation attackOperation = Owner.CreateDamageOperation(player, attackInfo, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE, 0.0f, 0.0f);
			player.Operator.ExecuteOperations(attackOperation);
		}
	}

	private void Finish()
	{
		// カメラ完了 //
		Owner.CameraController.StopDolly();

		// Ends the looped METEOR_ENVIRONMENT effect before the dragon returns to waiting.
		Owner.EffectPlayer.GetLoopedEffect("METEOR_ENVIRONMENT").End();

		// 踏ん張りモーション終了 //
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Meteor"), false);

		// ターン終了 //
		Owner.State.Change(Logic_Character_State.STATE.WAIT);
		Owner.Operator.ExecuteOperations(new FinishTurnOperation());
	}
}
