/*
 * Shows one combo count as a sprite-font number that either pops in and fades out, or fades in,
 * counts up from one value to another and then fades. Play and PlayWithCountUp parent the object
 * under the helper's combo root, register it with the helper and start a chain of coroutines:
 * ShowImpl, or ShowWithCountUpImpl followed by CountUpImpl, each ending by starting HideImpl.
 * HideImpl and HideImmediately unregister from the helper and, because both Play methods set
 * EnableAutoDestroy, pass the object to EffectManager for destruction. IsShowing is the one flag
 * that EffectBase callers read through IsStop and IsPlaying.
 */
using System.Collections;
using UnityEngine;

public class ComboNumbers : EffectBase
{
	public enum ColorTypes {
		NORMAL
	};

	[SerializeField]
	private exSpriteFont			font;
	private ComboNumbersHelper		helper;

	private Camera					guiCamera;

	private float scaleUp = 1.2f;
	private Vector2 offsetPos = new Vector2(-10f, 78f);

	public float TextHeight {
		get {
			return font.boundingRect.height;
		}
	}
	public bool IsShowing { get; private set; }
	public int Number { get; private set; }

	public override bool IsStop() {
		return !IsShowing;
	}

	public override bool IsPlaying() {
		return IsShowing;
	}

	//-----------------------------------------
	//		Show
	//-----------------------------------------
	public void Play(ComboNumbersHelper helper, int number, float duration, ColorTypes type) {
		// Cancels any show or hide chain still running, so a replayed number never has two
		// coroutines writing the font at once.
		StopAllCoroutines();

		CacheTrans.parent = helper.ComboNumRoot;
		CacheTrans.localPosition = Vector3.zero;

		Number = number;
		EnableAutoDestroy = true;

		this.helper = helper;
		helper.Register(this);

		// Lowers z by a tenth of the combo number: a count of 25 sits 2.5 units lower than a count
		// of 0 under the same root, so numbers of different sizes get different depths.
		transform.position = Vector3Utils.MergeZ(transform.position, transform.position.z - (number / 10f));
		Show(number, duration, GetOffsetColor(type));
	}

	public void PlayWithCountUp(ComboNumbersHelper helper, int from, int to, float duration, ColorTypes type) {
		StopAllCoroutines();

		CacheTrans.parent = helper.ComboNumRoot;
		CacheTrans.localPosition = Vector3.zero;

		Number = to;
		EnableAutoDestroy = true;

		this.helper = helper;
		helper.Register(this);

		// Same depth rule as Play, keyed on the final value to.
		CacheTrans.position = Vector3Utils.MergeZ(transform.position, CacheTrans.position.z - (to / 10f));
		ShowWithCountUp(from, to, duration, GetOffsetColor(type));
	}

	public override void Stop() {
		StopAllCoroutines();

		// Resets offset, scale and colour, then hides with zero duration; in HideImpl,
		// Time.deltaTime / 0 makes time infinite, so the fade loop ends after its first pass and
		// the object unregisters and is destroyed one frame later.
		font.offset = Vector2.zero;
		font.scale = Vector2.one;
		SetColor(Color.white, 0);

		Hide(0f, 0f, Color.white);
	}

	private void ShowWithCountUp(int from, int to, float duration, Color offsetColor) {
		StartCoroutine(ShowWithCountUpImpl(from, to, duration, offsetColor));
	}

	private IEnumerator ShowWithCountUpImpl(int from, int to, float duration, Color offsetColor) {
		IsShowing = true;

		SetNumbers(from);
		SetColor(offsetColor, 0);

		font.renderer.enabled = true;

		// フェード表示
		float time = 0f;
		// The fade-in lasts duration seconds: time rises by deltaTime/duration each frame, and
		// easeOutCubic turns it into alpha, e.g. time 0.5 gives 0.875.
		while (time <= 1f) {
			float normalizedTime = easeOutCubic(0f, 1f, time);
			SetColor(new Color(offsetColor.r, offsetColor.g, offsetColor.b, normalizedTime), 0);

			time += Time.deltaTime / duration;
			yield return null;
		}

		// The count-up and then the hide are chained from here, so this path takes about three
		// durations plus the 0.3 s hide delay.
		StartCoroutine(CountUpImpl(from, to, duration, offsetColor));
	}

	private void CountUp(int from, int to, float duration, Color offsetColor) {
		StartCoroutine(CountUpImpl(from, to, duration, offsetColor));
	}

	private IEnumerator CountUpImpl(int from, int to, float duration, Color offsetColor) {
		IsShowing = true;

		int diff = to - from;
		SetNumbers(from);
		SetColor(offsetColor, 0);

		font.renderer.enabled = true;

		// カウントアップ
		float time = 0f;
		while (time <= 1f) {
			float normalizedTime = time;
			// The number arcs up by 50 along y and back down, peaking halfway, while intensity
			// follows the same sine.
			font.offset = new Vector2(offsetPos.x, offsetPos.y + Mathf.Sin(Mathf.PI * normalizedTime) * 50f);
			// Ceiling rounding moves the shown value ahead early: from 3 to 7 at time 0.3 gives 3
			// + ceil(1.2) = 5.
			int value = from + Mathf.CeilToInt(diff * normalizedTime);
			SetNumbers(value);

			SetColor(offsetColor, Mathf.Sin(Mathf.PI * normalizedTime));

			time += Time.deltaTime / duration;
			yield return null;
		}

		StartCoroutine(HideImpl(duration, 0.3f, offsetColor));
	}

	// 等速移動と拡大+フェードインで表示
	private void Show(int numbers, float duration, Color offsetColor) {
		// Unity cannot start a coroutine on an inactive object, so an inactive number does not
		// show and IsShowing stays false.
		if (gameObject.activeInHierarchy)
			StartCoroutine(ShowImpl(numbers, duration, offsetColor));
	}

	private IEnumerator ShowImpl(int numbers, float duration, Color offsetColor) {
		IsShowing = true;
		SetNumbers(numbers);
		font.renderer.enabled = true;
		font.SetFontIntensity(0);
		// 移動 + 大きくなる
		const float addAlphaSpeed = 0.2f;
		// The pop-in always lasts a fixed 0.2 s; duration only sets the later fade-out.
		float time = 0f;
		while (time <= 1f) {
			float normalizedTime = easeOutCubic(0f, 1f, time);
			font.offset = offsetPos;
			// Scale starts at 1 + 1.2 = 2.2 and eases down to 1, while intensity drops from 1 to
			// 0.
			font.scale = Vector2.one + Vector2.one * scaleUp * (1f - normalizedTime);
			SetColor(offsetColor, 1 - normalizedTime);

			time += Time.deltaTime / addAlphaSpeed;
			yield return null;
		}

		// 消えゆく
		StartCoroutine(HideImpl(duration, 0.3f, offsetColor));
	}

	// 移動しながらフェードアウト
	public void Hide(float duration, float delay, Color offsetColor) {
		StartCoroutine(HideImpl(duration, delay, offsetColor));
	}

	public void HideImmediately() {
		StopAllCoroutines();

		font.offset = offsetPos;
		font.scale = Vector2.one;
		SetColor(Color.red, 1);
		font.renderer.enabled = false;
		IsShowing = false;
		if (helper != null) {
			helper.UnRegister(this);
		}
		if (EnableAutoDestroy) {
			Singleton<EffectManager>.I.DestroyEffect(this);
		}
	}

	private IEnumerator HideImpl(float duration, float delay, Color offsetColor) {
		// Waits delay before fading; alpha follows easeInCirc, which stays near 1 early (time 0.5
		// removes only about 0.13) and falls fast at the end.
		yield return new WaitForSeconds(delay);

		float time = 0f;
		Color c = offsetColor;
		while (time <= 1f) {
			float normalizedTime = easeInCirc(0f, 1f, time);
			SetColor(new Color(c.r, c.g, c.b, 1f - normalizedTime), 0);

			time += Time.deltaTime / duration;
			yield return null;
		}

		// Resets offset, scale and colour and disables the renderer, then frees the helper slot
		// and destroys the effect when auto-destroy is on.
		font.offset = offsetPos;
		font.scale = Vector2.one;
		font.Commit();
		SetColor(offsetColor, 1);
		font.renderer.enabled = false;
		IsShowing = false;
		if (helper != null) {
			helper.UnRegister(this);
		}
		if (EnableAutoDestroy) {
			Singleton<EffectManager>.I.DestroyEffect(this);
		}
	}

	/// <summary>
	/// Both gradient ends get the same colour, so the number is one flat tint; intensity goes to
	/// the font unchanged.
	/// </summary>
	private void SetColor(Color color, float intensity) {
		font.botColor = color;
		font.topColor = color;
		font.SetFontIntensity(intensity);
	}

	private void SetNumbers(int numbers) {
		// Commit pushes the new text to the font.
		font.text = numbers.ToString();
		font.Commit();
	}

	/// <summary>
	/// Every type, including any value outside the enum, gives red.
	/// </summary>
	private Color GetOffsetColor(ColorTypes type) {
		switch (type) {
		case ColorTypes.NORMAL:
			return Color.red;
		default:
			return Color.red;
		}
	}

	private float easeOutCubic(float start, float end, float value){
		// Shifting value down by one gives (value-1)^3 + 1, which maps 0 to 0 and 1 to 1, rising
		// fast at first and flattening at the end.
		value--;
		end -= start;
		return end * (value * value * value + 1) + start;
	}

	private float easeInCirc(float start, float end, float value){
		end -= start;
		return -end * (Mathf.Sqrt(1 - value * value) - 1) + start;
	}

	/// <summary>
	/// These overrides do nothing here; the number starts only through the Play overloads that take
	/// a helper.
	/// </summary>
	public override void RefreshParticles () {
	}

	public override void SetRateRatio (float ratio) {
	}

	public override void Play () {
	}
}
