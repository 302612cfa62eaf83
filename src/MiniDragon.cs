/*
 * Defines the mini dragon monster: where its prefab, model and animator controller load from,
 * typed access to its parameter, animation and effect components, and the bones its attacks and
 * colliders use. CreateDynamically instantiates the prefab, hands it the model and controller
 * already loaded by the battle manager, and initializes it as an enemy. Init looks up the bone
 * transforms by path under the model, then parents body, head, wing and tail collider prefabs to
 * those bones. AddAI attaches the dragon's AI component.
 */
using UnityEngine;

public class MiniDragon : Monster
{
	/// <summary>
	/// Indices into the parameter's AttackPowers list: the charge state reads index 0, the breath
	/// state index 1 and the tail attack state index 2.
	/// </summary>
	public static class ATTACK_NUMBERS
	{
		public const int CHARGE = 0;
		public const int BREATH = 1;
		public const int TAIL_ATTACK = 2;
	}

	/// <summary>
	/// GroupId returns this, so every mini dragon reports the same group.
	/// </summary>
	public const string SharedGroupId = "MINI_DRAGON";

	public const string PrefabPath = "Prefabs/Battle/Monster/MiniDragon/MiniDragon";
	public const string ModelPathString = "Model/Monster/MiniDragon/mini_dragon";
	public const string AnimatorControllerPathString = "Model/Monster/MiniDragon/MiniDragonAnimatorController";

	/// <summary>
	/// Paths relative to the model root, passed to Model.Find in Init; they must match the model's
	/// bone hierarchy exactly for the lookups to find anything.
	/// </summary>
	private const string HIP_NAME = "chr_null/Hips";
	private const string HEAD_NAME = "chr_null/Hips/Spine/Head";
	private const string MOUTH_NAME = "chr_null/Hips/Spine/Head/Mouse/Mouse_end";
	private const string LEFT_WING_ROOT_NAME = "chr_null/Hips/Spine/LeftWing1";
	private const string LEFT_WING_END_NAME = "chr_null/Hips/Spine/LeftWing1/LeftWing3/LeftWing_end";
	private const string RIGHT_WING_ROOT_NAME = "chr_null/Hips/Spine/RightWing1";
	private const string RIGHT_WING_END_NAME = "chr_null/Hips/Spine/RightWing1/RightWing3/RightWing_end";
	private const string TAIL_ROOT_NAME = "chr_null/Hips/Hips_root/Tail1";
	private const string TAIL_MIDDLE_NAME = "chr_null/Hips/Hips_root/Tail1/Tail2";
	private const string LEG_NAME = "chr_null/Hips/Hips_root/UpLeg/Leg";

	/// <summary>
	/// Builds a new LoadCommand on every read, using the same extra arguments as the animator
	/// controller command.
	/// </summary>
	public static LoadCommand ModelLoadingCommand
	{
		get { return new LoadCommand(ModelPathString, 1, false); }
	}

	public static LoadCommand AnimatorControllerLoadingCommand
	{
		get { return new LoadCommand(AnimatorControllerPathString, 1, false); }
	}

	/// <summary>
	/// Hides the base member with a cast, which throws if the base parameter is not a
	/// MiniDragonParameter.
	/// </summary>
	public new MiniDragonParameter Parameter
	{
		get { return (MiniDragonParameter)base.Parameter; }
	}

	public new Logic_MiniDragon_Animation Animation
	{
		get { return (Logic_MiniDragon_Animation)base.Animation; }
	}

	public new Logic_MiniDragon_Effect Effect
	{
		get { return (Logic_MiniDragon_Effect)base.Effect; }
	}

	/// <summary>
	/// Fetched through the component cache on every read instead of being stored in a field.
	/// </summary>
	public PlayerSeeker PlayerSeeker
	{
		get { return ComponentCache.GetComponent<PlayerSeeker>(true); }
	}

	public override string GroupId
	{
		get { return SharedGroupId; }
	}

	public Transform Hip { get; private set; }
	public Transform Head { get; private set; }
	public Transform Mouth { get; private set; }
	public Transform LeftWingRoot { get; private set; }
	public Transform LeftWingEnd { get; private set; }
	public Transform RightWingRoot { get; private set; }
	public Transform RightWingEnd { get; private set; }
	public Transform TailRoot { get; private set; }
	public Transform TailMiddle { get; private set; }
	public Transform Leg { get; private set; }

	/// <summary>
	/// Ignores the chara type, so every mini dragon uses the same model.
	/// </summary>
	public override string GetModelPath(CHARA_TYPE char_type)
	{
		return ModelPathString;
	}

	public override string AnimatorControllerPath
	{
		get { return AnimatorControllerPathString; }
	}

	public static MiniDragon CreateDynamically(MonsterParameter parameter, Vector3 position, Quaternion rotation)
	{
		MiniDragon prefab = (MiniDragon)Resources.Load(PrefabPath, typeof(MiniDragon));
		MiniDragon instance = (MiniDragon)Instantiate(prefab, position, rotation);
		// Both holders index BattleManager's loaded resources, so both paths must already be
		// loaded there before this is called.
		instance.ResourceHolders.Add(ModelPathString, Singleton<BattleManager>.I.LoadedResources[ModelPathString]);
		instance.ResourceHolders.Add(AnimatorControllerPathString, Singleton<BattleManager>.I.LoadedResources[AnimatorControllerPathString]);
		instance.Init(parameter, PLAYER_TYPE.ENEMY);
		// Runs after Init and turns off the UI's attack base effect for dynamically created
		// dragons.
		instance.UI.SetAttackBaseEffect(false);

		return instance;
	}

	protected override void Init(CharacterParameter param)
	{
		base.Init(param);

		// The bone lookups run after base initialization.
		Hip = Model.Find(HIP_NAME);
		Head = Model.Find(HEAD_NAME);
		Mouth = Model.Find(MOUTH_NAME);
		LeftWingRoot = Model.Find(LEFT_WING_ROOT_NAME);
		LeftWingEnd = Model.Find(LEFT_WING_END_NAME);
		RightWingRoot = Model.Find(RIGHT_WING_ROOT_NAME);
		RightWingEnd = Model.Find(RIGHT_WING_END_NAME);
		TailRoot = Model.Find(TAIL_ROOT_NAME);
		TailMiddle = Model.Find(TAIL_MIDDLE_NAME);
		Leg = Model.Find(LEG_NAME);

		// Each collider prefab is loaded, instantiated, parented to its bone and then passed to
		// ClearLocal. Because ClearLocal comes after parenting, whatever it resets is relative to
		// that bone.
		var mainBody = (GameObject)Instantiate(Resources.Load("Model/Monster/MiniDragon/MiniDragonMainBodyCollider", typeof(GameObject)));
		// Assigning parent keeps the world pose from instantiation; ClearLocal on the next line is
		// what places the collider on the bone.
		mainBody.transform.parent = Hip;
		mainBody.transform.ClearLocal();

		var subBody = (GameObject)Instantiate(Resources.Load("Model/Monster/MiniDragon/MiniDragonSubBodyCollider", typeof(GameObject)));
		subBody.transform.parent = Hip;
		subBody.transform.ClearLocal();

		var head = (GameObject)Instantiate(Resources.Load("Model/Monster/MiniDragon/MiniDragonHeadCollider", typeof(GameObject)));
		head.transform.parent = Head;
		head.transform.ClearLocal();

		// The main wing colliders attach at the wing roots and the sub wing colliders at the wing
		// ends.
		var leftMainWing = (GameObject)Instantiate(Resources.Load("Model/Monster/MiniDragon/MiniDragonLeftMainWingCollider", typeof(GameObject)));
		leftMainWing.transform.parent = LeftWingRoot;
		leftMainWing.transform.ClearLocal();

		var leftSubWing = (GameObject)Instantiate(Resources.Load("Model/Monster/MiniDragon/MiniDragonLeftSubWingCollider", typeof(GameObject)));
		leftSubWing.transform.parent = LeftWingEnd;
		leftSubWing.transform.ClearLocal();

		var rightMainWing = (GameObject)Instantiate(Resources.Load("Model/Monster/MiniDragon/MiniDragonRightMainWingCollider", typeof(GameObject)));
		rightMainWing.transform.parent = RightWingRoot;
		rightMainWing.transform.ClearLocal();

		var rightSubWing = (GameObject)Instantiate(Resources.Load("Model/Monster/MiniDragon/MiniDragonRightSubWingCollider", typeof(GameObject)));
		rightSubWing.transform.parent = RightWingEnd;
		rightSubWing.transform.ClearLocal();

		// The tail collider hangs from TailMiddle; TailRoot is what the tail attack trail effect
		// follows instead.
		var tale = (GameObject)Instantiate(Resources.Load("Model/Monster/MiniDragon/MiniDragonTailCollider", typeof(GameObject)));
		tale.transform.parent = TailMiddle;
		tale.transform.ClearLocal();
	}

	/// <summary>
	/// Adds a MiniDragonAI component to this game object and returns it as the character AI.
	/// </summary>
	public override ICharacterAI AddAI()
	{
		return gameObject.AddComponent<MiniDragonAI>();
	}
}
