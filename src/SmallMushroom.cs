/*
 * Throwable small mushroom stage object spawned for a Mushroom owner. Create builds it with 1 HP
 * and a hidden red blast circle, registers it with the stage, and shows the circle when the throw
 * lands. Explode plays the ignition, then calls back for each character inside the blast radius.
 * Kill deflates the mushroom and removes it after a short delay.
 */
using System.Linq;
using UnityEngine;

public class SmallMushroom : StageGimmickBase
{
	public const float RADIUS = 0.8f;
	public const float EXPLOSION_RADIUS = 5f;

	private const string PREFAB_PATH = "Prefabs/Battle/StageGimmicks/SmallMushroom";
	
	private float _defense = 0f;
	private bool _killed = false;
	
	private CircleArea _circleArea;
	
	public SmallMushroomAnimator Animator { get; private set; }
	
	/// <summary>
	/// 所有者としてマッシュルームを返す。
	/// しかし、MushroomオブジェクトはSmallMushroomが消えた後も使われる恐れがある。
	/// </summary>
	public new Mushroom Owner { get { return (Mushroom)base.Owner; } }

	private bool _rotation = true;
    
	// CharacterBase
	public override BattleCharacterStats GetStats()
	{
		BattleCharacterStats stats = base.GetStats();
		// Replaces the base defense with the value set in Create.
		stats.Defense = _defense;
		return stats;
	}
	protected override bool ShowHPRing { get { return true; } }
	public override bool CanKnockBack { get { return true; } }
	protected override bool IsDestroyable { get { return true; } }

	public static SmallMushroom Create(Mushroom owner, int hp, int defense, Vector3 position)
	{
		GameObject origin = (GameObject)Resources.Load(PREFAB_PATH);
		GameObject instance = (GameObject)Object.Instantiate(origin);

		SmallMushroom mushroom = instance.GetComponent<SmallMushroom>();
		mushroom.Init(owner);
		mushroom.MaxHP = 1;
		mushroom.HP = 1;
		mushroom._defense = 1f;		// ということにして、オーナーのマッシュルームを殴らせない
		mushroom.transform.position = position;
		
		mushroom._circleArea = CircleArea.Create();
		mushroom._circleArea.transform.parent = mushroom.transform;
		// Lifted 0.01 above the mushroom's origin and sized to EXPLOSION_RADIUS, so it marks the
		// same area that Explode hits.
		mushroom._circleArea.transform.localPosition = Vector3.up * 0.01f;
		mushroom._circleArea.Radius = EXPLOSION_RADIUS;
		mushroom._circleArea.Color = new Color(1f, 0f, 0f, 0.5f);
		mushroom._circleArea.ShowingTweenDuration = 0.5f;
		mushroom._circleArea.FadeTweenDuration = 0.5f;
		// Stays hidden until the throw completes; without a Throwable component nothing shows it.
		mushroom._circleArea.Hide();
		
		StageObjectManager.I.AddStageObject(mushroom);
		
		Throwable throwable = instance.GetComponent<Throwable>();
		if (throwable) {
			throwable.ThrowingCompleted += (sender, e) => {
				mushroom._circleArea.Show(false);
			};
		}
		
		mushroom.InitOperator(true);
		
		return mushroom;
	}

	public override void Kill(CharacterBase attacker)
	{
		// Guards against repeated kills, which would restart the deflate and remove the object
		// from the manager twice.
		if (this._killed) return;
		this._killed = true;
		
		this._rotation = false;
		this.Animator.Deflate();
		this._circleArea.FadeOut(false);
		// Destroy waits 1 s so the 0.6 s deflate can finish, while the object leaves the stage
		// manager right away.
		Object.Destroy(this.gameObject, 1f);
		StageObjectManager.I.RemoveStageObject(this);
	}
	
	public YieldInstruction Explode(System.Action<CharacterBase> onHit)
	{
		// The 0.5 s ignition wait both delays the blast below and is returned, so the caller can
		// wait on it too.
		YieldInstruction result = this.Animator.Ignition();
		
		this.InvokeAfterCoroutine(() => {
			// 爆破エフェクト
			this.Owner.Effect.SmallMushroomExlode(CacheTrans.position);
			
			// 範囲攻撃を実行
			Sphere sphere = new Sphere(CacheTrans.position, EXPLOSION_RADIUS);
			// Only living characters that pass the Friends filter and intersect a sphere of
			// EXPLOSION_RADIUS around the mushroom get onHit, once each.
			var targets = StageObjectUtils.StageObjectsIntersectsWith(sphere)
				.GameObjects<StageObjectBase>()
					.Components<CharacterBase>()
						.Alive()
							.Friends()
								.ToArray();
			foreach (var target in targets) {
				onHit(target);
			}
			
			// Resumes the idle bob after the blast; Explode does not kill the mushroom.
			this.Animator.Idle();
		}, result );

		return result;
    }
    
    void Awake()
    {
		// When the prefab is active, Awake runs inside Instantiate in Create, so Animator is set
		// before Kill or Explode can use it.
		this.Animator = GetComponentInChildren<SmallMushroomAnimator>();
	}
}
