/*
 * Sets up the plant monster and runs its spit-up sequence. Init swaps the model's shader and adds
 * a withered-head texture, looks up the neck, head and arm bones, attaches a neck collider prefab
 * and creates a hidden, detached fan area that PlantAI uses to find prey. Spitting starts in
 * CreateSpitUpOperation, passes through PlantOperator to SpitUpTargetThenFinishturn and ends in
 * SpitUpTargetImpl. That last step places the held character, damages it only if the damage is
 * above zero, and clears Status.EatingTarget and the target's EaterId. SpitUpTarget runs the same
 * steps with zero damage and leaves the state change and the end of turn to its caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 植物モンスター
/// </summary>
public class Plant : Monster
{
	public static class ATTACK_NUMBERS
	{
		public const int EATING_ATTACK = 0;	// つまむ/ホールド攻撃
	}
	
	public override bool CanKnockBack
	{
		get { return false; }
	}
	
	public PlantParameter      Parameter { get { return (PlantParameter)base.Parameter; } }
	public Logic_Plant_Animation Animation { get { return (Logic_Plant_Animation)base.Animation; } }
	public Logic_Plant_Effect  Effect { get { return (Logic_Plant_Effect)base.Effect; } }
	public Logic_Plant_Status  Status { get { return (Logic_Plant_Status)base.Status; } }
	public Logic_Plant_Sound   Sound { get { return (Logic_Plant_Sound)base.Sound; } }
	public Transform   Neck     { get; private set; }
	public Transform   Head     { get; private set; }
	public Transform   LeftArm  { get; private set; }
	public Transform   RightArm { get; private set; }

	public HPRing      SubHPRing { get; private set; }

	public FanArea     FanArea   { get; private set; }

	/// <summary>
	/// Unknown types fall back to the basic plant model instead of throwing.
	/// </summary>
	public override string GetModelPath(CHARA_TYPE char_type)
	{
		switch(char_type)
		{
			case CHARA_TYPE.PLANT:
				return "monster_hungry_plant";

			case CHARA_TYPE.POISON_PLANT:
				return "monster_PoisonPlant";

			case CHARA_TYPE.STONE_PLANT:
				return "monster_StonePlant";

			default:
				return "monster_hungry_plant";
		}
	}
	
	public override string AnimatorControllerPath { get { return "Model/Monster/Plant/PlantController"; } }

	public override float PlayerReflectionWeight {get {return 0f;}}

	protected override void Init(CharacterParameter param)
	{
		base.Init(param);
		
		// 枯れた頭用のテクスチャをマテリアルにセット
		Texture2D subTex = UnityUtils.LoadAsset<Texture2D>("Model/Monster/Plant/e_n_1004_01_withered", true);
		// Renderer.material returns a material instance for this renderer, so the shader swap and
		// the _SubTex assignment affect this plant only.
		var material = Model.GetComponentInChildren<SkinnedMeshRenderer>().material;
		material.shader = Shader.Find("SlingShot/PlantShader");
		material.SetTexture("_SubTex", subTex);

		// The bone paths are fixed, and Transform.Find returns null for any path that is missing
		// from the model.
		Neck     = Model.Find("chr_null/hip_Leftoot/spine/neck");
		Head     = Model.Find("chr_null/hip_Leftoot/spine/neck/head1");
		LeftArm  = Model.Find("chr_null/hip_Leftoot/arm1_Left");
		RightArm = Model.Find("chr_null/hip_Leftoot/arm1_Right");

		GameObject neckCollider = (GameObject)Instantiate(Resources.Load("Model/Monster/Plant/PlantNeckCollider", typeof(GameObject)));
		// After parenting, the local offset is zeroed and the rotation reset, which puts the
		// collider exactly on the neck bone so it moves with it.
		neckCollider.transform.parent = Neck;
		neckCollider.transform.localPosition = Vector3.zero;
		neckCollider.transform.localRotation = Quaternion.identity;

		FanArea = AIUtil.CreateFanArea(this);
		// Unparenting puts the fan area at the scene root, so moving or turning the plant later
		// does not carry it along.
		FanArea.transform.parent = null;
		FanArea.CentralAngle = 45f;
		FanArea.Radius = 8;
		// The fan area is hidden when created. Its 45 degree, radius 8 shape is the region PlantAI
		// checks for characters.
		FanArea.Show(false);
	}
	
	public override ICharacterAI AddAI()
	{
		return gameObject.AddComponent<PlantAI>();
	}
	public PlantSpitUpOperation CreateSpitUpOperation()
	{
		Vector3 spitUpPoint = GetSpitUpPoint();
		
		// This requires Status.EatingTarget to be set. The damage is computed with
		// DAMAGE_FLAGS.DRY_RUN and is only applied later in SpitUpTargetImpl, and only when it is
		// above zero.
		PlantSpitUpOperation result = new PlantSpitUpOperation()
		{
			Point = spitUpPoint,
			Damage = Status.EatingTarget.Status.Damage(this, 0, DAMAGE_FLAGS.DRY_RUN),
		};
		
		return result;
	}
	
	public Coroutine SpitUpTarget()
	{
		Vector3 point = GetSpitUpPoint();
		// With zero damage the target is moved and released unhurt. Unlike
		// SpitUpTargetThenFinishturn, this neither changes state nor finishes the turn.
		int damage = 0;
		return StartCoroutine(SpitUpTargetImpl(point,damage));
	}
	
	public IEnumerator SpitUpTargetThenFinishturn(Vector3 point,int damage)
	{
		// 吐き出すアニメを再生
		yield return StartCoroutine(SpitUpTargetImpl(point,damage));
		// ステートを待機状態に
		State.Change(Logic_Character_State.STATE.WAIT);
		// ターンを終了したと報告する。
		Operator.ExecuteOperations(
		new Operation[]{
			new FinishTurnOperation()
		});
		
	}
	
	private Vector3 GetSpitUpPoint()
	{
		// Picks the placeable grid point nearest the plant. Sorting by squared distance gives the
		// same order as true distance. If there are no candidates, FirstOrDefault returns
		// Vector3.zero.
		var result = (
			from point in AIUtil.GridPointsSpherePlacable(Singleton<Stage>.I, 0.5f, Radius, 0, null)
			let sqrDistance = (point - CacheTrans.position).sqrMagnitude
			orderby sqrDistance
			select point
			).FirstOrDefault();
		
		return result;
	}
	
	private IEnumerator SpitUpTargetImpl(Vector3 spitUpPoint,int damage)
	{
		// Status.EatingTarget is read after each yield, so it has to stay set until it is released
		// at the end.
		yield return new WaitForSeconds(0.5f);
		
		// 食べるアニメは終了
		Animation.EndEating();
		Status.EatingTarget.CacheTrans.position = spitUpPoint;
		// The held character is moved to the spit point and turned to face against the plant's
		// forward direction.
		Status.EatingTarget.CacheTrans.rotation = Quaternion.LookRotation(-CacheTrans.forward);
		
		Animation.RotateNeck(CacheTrans.forward,(spitUpPoint - CacheTrans.position).normalized, null);
		
		yield return Animation.SpitUp(Status.EatingTarget);
		
		// ダメージがあるならダメージ与える
		if(damage > 0)
		{
			Status.EatingTarget.Status.DirectDamage(damage,DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE);
		}
		
		// Both sides of the hold are released: the target's EaterId becomes -1 and the plant's
		// EatingTarget becomes null. PlantAI and State_Plant_SkillAttack check EatingTarget to
		// choose between spitting and hunting.
		Status.EatingTarget.Status.EaterId = -1;
		Status.EatingTarget = null;
		
		// The neck turns back to the plant's forward direction, and RotationNeck is cleared once
		// that turn completes.
		Animation.RotateNeck(Animation.NeckDirVector, CacheTrans.forward, () => Animation.RotationNeck = false);
	}
}
