/*
 * Shows one damage, recovery, poison or critical number over a battle position, tinted by type,
 * that pops in, then rises and fades out. Play registers with an EffectUIHelper and starts
 * ShowImpl, which picks a random spot and pop-in scale and then starts HideImpl. While a helper is
 * set, Update maps the helper's world position plus that random spot into the clamped viewport
 * each frame. HideImpl unregisters, clears the helper so tracking stops, and destroys the effect
 * because Init turns auto-destroy on.
 */
using System;
using System.Collections;
using UnityEngine;

public class DamageNumbers : EffectBase
{
	public enum ColorTypes
	{
		DAMAGE,
		RECOVER,
		POISON,
		CRITICAL
	};

	[SerializeField]
	private exSpriteFont	font;
	[SerializeField]
	private exViewportPosition viewPort;

	private EffectUIHelper	helper;
	private Camera			guiCamera;
	private Camera			battleCamera;
	private Transform		cacheTrans;
	private Vector3			randomPos = Vector3.zero;
	private float			scaleUp = 1.4f;
	private Vector2			offsetScale = new Vector2(0.8f, 0.8f);

	public float TextHeight {
		get {
			return font.boundingRect.height;
		}
	}
	public bool IsShowing { get; private set; }
	public int CurrentNumbers { get; private set; }

	protected override void Awake() {
		Init();
	}

	private void Init() {
		guiCamera = Singleton<GUIManager>.I.GUICamera;
		battleCamera = Singleton<BattleManager>.I.BattleCamera.camera;
		cacheTrans = transform;

		font.renderCamera = guiCamera;
		font.renderer.enabled = false;
		IsShowing = false;
		EnableAutoDestroy = true;
	}

	protected override void Update() {
		if (helper) {
			// ヘルパーが作ったデプスをいかしたい
			UpdateViewPortPosition(helper.WorldPosition + randomPos);
		}
	}

	// 3Dを2dに変換し、off set分ずらす
	public void UpdateViewPortPosition(Vector3 target) {
		Vector3 targetViewPort = battleCamera.WorldToViewportPoint(target);

		// Both axes are clamped to 0.07–0.905 of the viewport, with y raised by 0.02 before
		// clamping, so the number stays inside the screen edges.
		viewPort.x = Mathf.Clamp(targetViewPort.x, 0.07f, 0.905f);
		viewPort.y = Mathf.Clamp(targetViewPort.y + 0.02f, 0.07f, 0.905f);
	}

	public override bool IsStop() {
		return !IsShowing;
	}

	public override bool IsPlaying() {
		return IsShowing;
	}

	//-----------------------------------------
	//		Show
	//-----------------------------------------
	public void Play(EffectUIHelper helper, int numbers, float duration, ColorTypes type) {
		this.helper = helper;
		helper.Register(this);

		Show(numbers, duration, GetOffsetColor(type));
		// The z of the local position is taken from the helper's Depth.
		transform.localPosition = Vector3Utils.MergeZ(transform.localPosition, this.helper.Depth);
	}

	public override void Stop() {
		Hide(0f, 0f, Color.white);
	}

	private void Show(int numbers, float duration, Color offsetColor) {
		StopAllCoroutines();
		StartCoroutine(ShowImpl(numbers, duration, offsetColor));
	}

	private IEnumerator ShowImpl(int numbers, float duration, Color offsetColor) {
		IsShowing = true;

		// スポットの位置をランダム化する
		float randScale = UnityEngine.Random.Range(0.7f, 1.0f);
		// The spread grows with the count the helper is showing: with 3, r = 0.5, so the number
		// sits at a random point 0.5 units from the helper position; a count of 1 gives r = 0.
		float r = (helper.NumOfShowingEffects - 1) * 0.25f;
		randomPos = UnityEngine.Random.onUnitSphere * r;

		SetNumbers(numbers);
		font.renderer.enabled = true;

		font.offset = Vector2.zero;

		// 移動 + 大きくなる
		float time = 0f;
		while (time <= 1f) {
			float normalizedTime = easeOutCubic(0f, 1f, time);
			// Scale starts at 0.8 × (1 + 1.4 × randScale), e.g. 1.92 for randScale 1, and eases to
			// 0.8 over 0.2 s, while intensity falls linearly.
			font.scale = offsetScale + offsetScale * scaleUp * randScale * (1f - normalizedTime);
			SetColor(offsetColor, 1 - time);

			time += Time.deltaTime / 0.2f;
			yield return null;
		}

		StartCoroutine(HideImpl(duration, 0.3f, offsetColor));
	}

	// 移動しながらフェードアウト
	private void Hide(float duration, float delay, Color offsetColor) {
		// Stop reaches here with zero duration and delay: after offset and scale are reset, time
		// becomes infinite on the first frame, so the number is removed at once.
		StopAllCoroutines();

		font.offset = Vector2.zero;
		font.scale = offsetScale;
		SetColor(offsetColor, 0);

		StartCoroutine(HideImpl(duration, delay, offsetColor));
	}

	private IEnumerator HideImpl(float duration, float delay, Color offsetColor) {
		float time = 0f;
		Color c = offsetColor;

		yield return new WaitForSeconds(delay);

		while (time <= 1f) {
			// easeInBack dips below zero before reaching 1 (time 0.5 gives about -0.09), so the
			// number sinks slightly and then rises one text height, with alpha following the same
			// curve.
			float normalizedTime = easeInBack(0f, 1f, time);
			font.offset = Vector2.Lerp(Vector2.zero, new Vector2(0f, font.boundingRect.height), normalizedTime);
			SetColor(new Color(c.r, c.g, c.b, 1f - normalizedTime), 0);

			time += Time.deltaTime / duration;
			yield return null;
		}

		font.offset = Vector2.zero;
		SetColor(offsetColor, 1);
		font.renderer.enabled = false;
		IsShowing = false;
		randomPos = Vector3.zero;

		// Clearing helper stops Update from moving the number once it is hidden.
		if (helper) {
			helper.UnRegister(this);
			helper = null;
		}

		if (EnableAutoDestroy) {
			Singleton<EffectManager>.I.DestroyEffect(this);
		}
	}

	private void SetColor(Color color, float intensity) {
		font.botColor = color;
		font.topColor = color;
		font.SetFontIntensity(intensity);
	}

	private void SetNumbers(int numbers) {
		font.text = numbers.ToString();
		font.Commit();
	}

	/// <summary>
	/// Unknown types fall back to red, the damage tint.
	/// </summary>
	private Color GetOffsetColor(ColorTypes type) {
		switch (type) {
		case ColorTypes.DAMAGE:
			return Color.red;
		case ColorTypes.RECOVER:
			return Color.green;
		case ColorTypes.POISON:
			return new Color(0.68f, 0.51f, 1, 1);
		case ColorTypes.CRITICAL:
			return Color.yellow + new Color(0.1f,0,0,1);
		default:
			return Color.red;
		}
	}

	//An easing equation
	private float easeInBack(float start, float end, float value){
		end -= start;
		value /= 1;
		const float s = 1.70158f;
		return end * value * value * ((s + 1) * value - s) + start;
	}

	//An easing  equation
	private float easeOutCubic(float start, float end, float value){
		value--;
		end -= start;
		return end * (value * value * value + 1) + start;
	}

	/// <summary>
	/// These overrides do nothing here; the number starts only through Play with a helper.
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
}
