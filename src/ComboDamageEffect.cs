/*
 * Shows a floating damage number with a combo count above a point in the battle world, drawn
 * through the GUI camera. Play registers with an EffectUIHelper and starts a coroutine that pops
 * the numbers in, then slides them up and fades them out. Meanwhile Update maps the helper's world
 * position, plus a random spread, into clamped viewport coordinates. Show and Hide each stop all
 * running coroutines first, so only one animation runs at a time. When hiding ends, the effect
 * unregisters from the helper and, with EnableAutoDestroy set, hands itself to EffectManager for
 * destruction.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// コンボダメージ演出
/// </summary>
public class ComboDamageEffect : EffectBase {
	// フィールド.
	[SerializeField] Transform offsetter = null;					// 指定軸位置
	[SerializeField] Transform scaler = null;						// 拡大/縮小
	[SerializeField] exViewportPosition viewPort = null;			// 拡大縮小基準位置
	[SerializeField] exPlane root = null;							// ルート
	[SerializeField] exSpriteFont font = null;						// 数字フォント
	[SerializeField] exSpriteFont comboFont = null;					// 数字フォント(Combo)
	[SerializeField] exSprite comboTextSprite = null;				// 数字フォント(Combo)
	[SerializeField] exSprite comboPlusSprite = null;				// 数字フォント(Combo)
	
	Camera guiCamera;												// GUICamera
	Camera battleCamera;											// BattleCamera
	Transform cacheTrans;											// transform
	EffectUIHelper helper;											// ヘルパー
	/// <summary>
	/// Spread away from the helper position, scaled by how many effects the helper is showing, so
	/// stacked numbers do not overlap exactly; reset to zero on hide.
	/// </summary>
	Vector3 randomPos = Vector3.zero;								// ランダム位置
	Vector3 comboRandomOffset = Vector3.zero;						// ランダムオフセット
	Vector3 comboDefaultPos = Vector3.zero;							// デフォルト位置

	float scaleUp = 1.4f;											// 拡大値
	/// <summary>
	/// Resting scale of the number block; the pop-in starts larger and shrinks to this.
	/// </summary>
	Vector2 offsetScale = new Vector2(0.8f, 0.8f);					// オフセット拡大値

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
		// Both manager singletons must exist with their cameras set when Awake runs.
		this.guiCamera = Singleton<GUIManager>.I.GUICamera;
		this.battleCamera = Singleton<BattleManager>.I.BattleCamera.camera;

		this.cacheTrans = transform;
		this.comboDefaultPos = this.comboFont.transform.localPosition;
		
		root.renderCamera = guiCamera;

		RendererEnable(false);
		IsShowing = false;
		EnableAutoDestroy = true;
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		if (helper) 
		{
			UpdateViewPortPosition(helper.WorldPosition + randomPos);
		}
	}

	/// <summary>
	/// ワールド位置を表示位置に反映.
	/// </summary>
	/// <param name="target">ターゲットのワールド位置</param>
	public void UpdateViewPortPosition(Vector3 target)
	{
		Vector3 viewPos = battleCamera.WorldToViewportPoint(target );
		
		// Clamping to 0.07–0.905 keeps the number on screen even when the target is off-camera; y
		// is lifted by 0.02 of the viewport height.
		viewPort.x = Mathf.Clamp(viewPos.x, 0.07f, 0.905f);
		viewPort.y = Mathf.Clamp(viewPos.y + 0.02f, 0.07f, 0.905f);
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
	public void Play(EffectUIHelper helper, int comboDamage, int baseDamage, float duration, DamageNumbers.ColorTypes colorType)
	{
		this.helper = helper;
		// Registration comes before Show, whose coroutine reads helper.NumOfShowingEffects for the
		// spread radius; SetOffset reads helper.Depth, so helper must be set before the animation
		// starts.
		this.helper.Register(this);
		Show(comboDamage, baseDamage, duration, Color.red, new Color(0xfd / 255f, 0x8f / 255f, 0), GetOffsetColor(colorType));
		transform.localPosition = Vector3Utils.MergeZ(transform.localPosition, this.helper.Depth);
	}

	/// <summary>
	/// 停止
	/// </summary>
	public override void Stop()
	{
		// With zero duration, HideImpl adds Time.deltaTime / 0, which is positive infinity for
		// floats, so its loop ends after one frame; white is passed for every color.
		Hide(0.0f, 0.0f, Color.white, Color.white, Color.white);
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	void Show(int comboDamage, int baseDamage, float duration, Color offsetColor, Color offsetBottomColor, Color damageColor)
	{
		StopAllCoroutines ();
		StartCoroutine (ShowImpl (comboDamage, baseDamage, duration, offsetColor, offsetBottomColor, damageColor));
	}

	/// <summary>
	/// 表示処理
	/// </summary>
	IEnumerator ShowImpl(int numbers, int baseDamage, float duration, Color offsetColor, Color offsetBotColor, Color damageColor)
	{
		IsShowing = true;

		float randScale = Random.Range (0.7f, 1.0f);

		// With three effects showing, the radius is 0.5; a single effect gets radius 0 and no
		// spread.
		float r = (this.helper.NumOfShowingEffects - 1) * 0.25f;
		this.randomPos = Random.onUnitSphere * r;

		SetNumbers (baseDamage);
		SetComboNumbers (numbers);
		var rect = comboFont.boundingRect;
		// The combo label and plus sign are placed from the combo number's bounding rect, so they
		// must be positioned after SetComboNumbers commits the new text.
		comboTextSprite.transform.localPosition = new Vector3 (-rect.width * 0.5f, rect.height * 0.6f, -0.5f);
		comboPlusSprite.transform.localPosition = new Vector3 (-rect.width - 10, -3, -0.5f);
		RendererEnable (true);
		SetOffset(Vector2.zero);

		float time = 0;
		// The pop-in lasts about 0.2 s, since time gains deltaTime / 0.2 per frame. With randScale
		// 1 the scale starts at 0.8 + 0.8 × 1.4 = 1.92 and eases to 0.8, while color intensity
		// falls from 1 to 0.
		while (time <= 1f) 
		{
			float easedTime = easeOutCubic(0, 1, time);
			SetDamageColor(damageColor, 1f - time);
			SetColor(offsetColor, offsetBotColor, 1, 1f - time);
			SetScale(offsetScale + offsetScale * scaleUp * randScale * (1f - easedTime));
			time += Time.deltaTime / 0.2f;
			yield return null;
		}

		// The exit begins after a 0.3 s delay and lasts duration seconds.
		StartCoroutine(HideImpl(duration, 0.3f, offsetColor, offsetBotColor, damageColor));
	}

	/// <summary>
	/// 表示終了
	/// </summary>
	void Hide(float duration, float delay, Color offsetColor, Color offsetBotColor, Color damageColor)
	{
		StopAllCoroutines ();
		StartCoroutine (HideImpl (duration, delay, offsetColor, offsetBotColor, damageColor));
	}

	/// <summary>
	/// 表示終了処理
	/// </summary>
	IEnumerator HideImpl(float duration, float delay, Color offsetColor, Color offsetBotColor, Color damageColor)
	{
		float time = 0f;
		Color c = damageColor;
		
		yield return new WaitForSeconds(delay);
		
		while (time <= 1f) 
		{
			// easeInBack dips below zero before reaching 1. At time 0.5 it gives 0.25 × (2.70158 ×
			// 0.5 − 1.70158) ≈ −0.088, so the numbers sink slightly before rising by one text
			// height, and alpha 1 − eased briefly exceeds 1.
			float easedTime = easeInBack(0, 1, time);
			SetOffset(Vector2.Lerp(Vector2.zero, new Vector2(0, comboFont.boundingRect.height), easedTime));
			c.a = 1f - easedTime;
			SetDamageColor(c, 0);
			SetColor(offsetColor, offsetBotColor, 1f - easedTime, 0);
			time += Time.deltaTime / duration;
			yield return null;
		}
		
		// Restores the offset and colors and turns the renderers off, so a later Play starts from
		// the rest pose if the object is kept.
		this.comboFont.offset = Vector2.zero;
		SetColor(offsetColor, offsetBotColor, 0, 1);
		SetDamageColor(damageColor, 0);
		RendererEnable (false);
		
		IsShowing = false;
		this.randomPos = Vector3.zero;

		if(this.helper)
		{
			this.helper.UnRegister(this);
			this.helper = null;
		}
		
		// Init sets this to true; clearing it keeps the object instead of destroying it.
		if (EnableAutoDestroy) 
		{
			Singleton<EffectManager>.I.DestroyEffect(this);
		}
	}

	/// <summary>
	/// ダメージカラー設定
	/// </summary>
	void SetDamageColor(Color color, float intensity)
	{
		this.font.botColor = color;
		this.font.topColor = color;
		this.font.SetFontIntensity(intensity);
	}

	/// <summary>
	/// 色設定.
	/// </summary>
	void SetColor(Color topColor, Color botColor, float alpha, float intensity)
	{
		botColor.a = alpha;
		this.comboFont.botColor = botColor;
		topColor.a = alpha;
		this.comboFont.topColor = topColor;
		this.comboFont.SetFontIntensity(intensity);

		Color comboTextColor = comboTextSprite.color;
		comboTextColor.a = alpha;
		comboTextSprite.color = comboTextColor;
		comboTextSprite.SetSpriteIntensity(intensity);
		Color comboPlusColor = comboPlusSprite.color;
		comboPlusColor.a = alpha;
		comboPlusSprite.color = comboPlusColor;
		comboPlusSprite.SetSpriteIntensity(intensity);
	}

	/// <summary>
	/// 拡大縮小.
	/// </summary>
	void SetScale(Vector2 scale)
	{
		scaler.localScale = scale.ToVector3(0);
	}

	/// <summary>
	/// Y軸を設定.
	/// </summary>
	void SetOffset(Vector2 offset)
	{
		this.offsetter.localPosition = offset.ToVector3(helper.Depth);
	}

	/// <summary>
	/// レンダリング設定.
	/// </summary>
	void RendererEnable(bool enable)
	{
		font.renderer.enabled = enable;
		comboFont.renderer.enabled = enable;
		comboTextSprite.renderer.enabled = enable;
		comboPlusSprite.renderer.enabled = enable;
	}

	/// <summary>
	/// ダメージ数値設定.
	/// </summary>
	void SetNumbers(int numbers)
	{
		this.font.text = numbers.ToString ();
        this.font.Commit();
	}

	/// <summary>
	/// コンボ数値設定.
	/// </summary>
	void SetComboNumbers(int numbers)
	{
		this.comboFont.text = numbers.ToString ();
        this.comboFont.Commit();
	}
	
	/// <summary>
	/// Easings (InBack).
	/// </summary>
	float easeInBack(float start, float end, float value) 
	{
		end -= start;
		value /= 1;
		float s = 1.70158f;
		return (end * value * value * ((s + 1f) * value - s) + start);
	}
	
	/// <summary>
	/// Easings (OutCubic).
	/// </summary>
	float easeOutCubic(float start, float end, float value) 
	{
		// Cubic ease-out: at value 0.5, (−0.5)³ + 1 = 0.875, so most of the change happens early.
		value--;
		end -= start;
		return (end * (value * value * value + 1) + start);
	}

	/// <summary>
	/// 種別によるカラー取得
	/// </summary>
	Color GetOffsetColor(DamageNumbers.ColorTypes type) 
	{
		switch (type) 
		{
		case DamageNumbers.ColorTypes.DAMAGE:
			return Color.red;
		case DamageNumbers.ColorTypes.RECOVER:
			return new Color(0f, 0.74f, 1, 1);
		case DamageNumbers.ColorTypes.POISON:
			return Color.green;
		case DamageNumbers.ColorTypes.CRITICAL:
			return Color.yellow + new Color(0.1f, 0, 0, 1);
		default:
			return Color.red;
		}
	}

	/// <summary>
	/// These base members do no work here; playback starts only through the Play overload that
	/// takes a helper.
	/// </summary>
	public override void RefreshParticles ()
	{
	}

	public override void SetRateRatio (float ratio)
	{
	}

	public override void Play ()
	{
	}

	/// <summary>
	/// プロパティ: テキストの高さ.
	/// </summary>
	public float TextHeight
	{
		get { return comboFont.boundingRect.height; }
	}

	public bool IsShowing
	{
		get;
		private set;
	}

	public int CurrentNumbers
	{
		get;
		private set;
	}
}
