/*
 * Pops a combo label sprite above a character on the GUI layer, then grows and fades it out and
 * hands it to EffectManager for destruction. Play stores the owner and starts an iTween scale-in,
 * and that tween's completion starts the fade-out tween. While Owner is set, LateUpdate keeps the
 * sprite over the owner's top bound every frame.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// コンボ演出
/// </summary>
public class ComboLinkLabelEffect : EffectBase {
	
	private const float Depth = -10f;

	// フィールド.
	[SerializeField] exSprite sprite = null;					// Sprite
	[SerializeField] exViewportPosition viewPort = null;		// 表示位置
	
	Camera guiCamera;											// GUICamera
	Camera battleCamera;										// BattleCamera
	Transform cacheTrans;										// transform
	float depth;												// 深度
	
	/// <summary>
	/// 起動.
	/// </summary>
	protected override void Awake()
	{
		Init ();
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	void Init()
	{
		this.guiCamera = Singleton<GUIManager>.I.GUICamera;
		this.battleCamera = Singleton<BattleManager>.I.BattleCamera.camera;
		this.depth = Depth;

		cacheTrans = transform;
		
		sprite.renderCamera = guiCamera;
		sprite.renderer.enabled = false;
		
		IsShowing = false;
		EnableAutoDestroy = true;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void LateUpdate()
	{
		if (Owner != null)
		{
			// The target is the owner's position raised by its MaxBound.y.
			UpdateViewPortPosition(Owner.CacheTrans.position.AddY(Owner.MaxBound.y));
		}
	}

	/// <summary>
	/// ワールド位置を表示位置に反映.
	/// </summary>
	/// <param name="target">ターゲットのワールド位置</param>
	public void UpdateViewPortPosition(Vector3 target)
	{
		Vector3 viewPos = battleCamera.WorldToViewportPoint(target );
		
		viewPort.x = Mathf.Clamp(viewPos.x, 0.07f, 0.905f);
		// Uses the same 0.07–0.905 clamp as the damage number, but places the label 0.05 below the
		// target point; z is then forced to depth (−10 until the hide completes) on every update.
		viewPort.y = Mathf.Clamp(viewPos.y - 0.05f, 0.07f, 0.905f);

		cacheTrans.position = cacheTrans.position.MergeZ(depth);
	}

	/// <summary>
	/// エフェクトが停止しているか (再生終了したか).
	/// </summary>
	public override bool IsStop()
	{
		return !IsShowing;
	}
	
	/// <summary>
	/// エフェクトが再生中かどうか
	/// </summary>
	/// <returns>true: エフェクト再生中</returns>
	public override bool IsPlaying()
	{
		return IsShowing;
	}
	
	/// <summary>
	/// 再生.
	/// </summary>
	public void Play(CharacterBase Owner, float duration)
	{
		this.Owner = Owner;
		Show(duration);
	}
	
	/// <summary>
	/// 停止
	/// </summary>
	public override void Stop()
	{
		Hide (0f, 0f);
	}
	
	/// <summary>
	/// 表示開始.
	/// </summary>
	void Show(float duration)
	{
		IsShowing = true;
		// Cancels tweens on this object so a replay does not compete with an earlier hide tween.
		iTween.Stop (gameObject);
	
		var opts = new Hashtable();
		opts["from"] = 0.0f;
		opts["to"] = 1f;
		opts["time"] = 0.1f;
		opts["onupdate"] = (System.Action<float>)((t) => {
			sprite.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
		});
		opts["easetype"] = iTween.EaseType.easeOutCubic;
		opts["oncomplete"] = (System.Action)(() => {
			Hide(duration, 0.3f);
		});
		
		// Resets scale, color and offset before the renderer turns on, so the first visible frame
		// is the zero-scale start of the pop-in.
		sprite.transform.localScale = Vector3.zero;
		sprite.color = Color.white;
		sprite.offset = Vector2.zero;
		sprite.Commit();
		sprite.renderer.enabled = true;
		iTween.ValueTo(gameObject, opts);
	}

	/// <summary>
	/// 非表示処理
	/// </summary>
	void Hide(float duration, float delay)
	{
		var opts = new Hashtable();
		opts["from"] = 1f;
		opts["to"] = 0f;
		opts["time"] = duration;
		opts["delay"] = delay;
		opts["onupdate"] = (System.Action<float>)((t) => {
			// t runs from 1 to 0, so scale grows from 1 to 2 while alpha falls from 1 to 0.
			// easeInBack can push t slightly above 1 at first; Vector3.Lerp clamps, so scale holds
			// at 1 then and only alpha briefly exceeds 1.
			sprite.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 2, 1f - t);
			sprite.color = new Color(1, 1, 1, t);
			sprite.Commit();
		});
		opts["easetype"] = iTween.EaseType.easeInBack;
		opts["oncomplete"] = (System.Action)(() => {
			sprite.renderer.enabled = false;
			IsShowing = false;
			this.depth = 0;
			// EnableAutoDestroy is not checked here; completion always destroys the effect.
			Singleton<EffectManager>.I.DestroyEffect(this);
		});
		
		iTween.ValueTo(gameObject, opts);
	}

	public override void RefreshParticles ()
	{
	}

	public override void SetRateRatio (float ratio)
	{
	}

	public override void Play ()
	{
	}
	
	public bool IsShowing
	{
		get;
		private set;
	}

	public CharacterBase Owner
	{
		get;
		private set;
	}
}
