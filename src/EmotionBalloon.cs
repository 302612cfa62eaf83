/*
 * Shows a balloon with an emote sprite and text for a character, placed on screen through viewport
 * coordinates that follow a position helper every frame. Play registers the balloon with the
 * helper and takes its depth from it. It then pops the balloon in with a shrinking scale tween and
 * fades it out. When the fade completes, the balloon is unregistered and, if auto-destroy is set,
 * handed back to the effect manager. IsShowing drives both IsPlaying and IsStop.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class EmotionBalloon : EffectBase {
	
	private EmotionBalloonPositionHelper helper = null;
	
	[SerializeField]
	private TextMesh text;
	
	[SerializeField]
	private exSprite balloon;
	
	[SerializeField]
	private exViewportPosition viewPort;
	
	[SerializeField]
	private exAtlas atlas;
	
	private Camera guiCamera = null;
	private Camera battleCamera = null;
	
	private Vector3 randomPos = Vector3.zero;
	
	/// <summary>
	/// Extra scale at the start of the pop-in, multiplied by a random factor between 0.7 and 1.
	/// </summary>
	private float scaleUp = 1.4f;
	
	public float TextHeight {
		get { return this.text.renderer.bounds.max.y; } }
	
	public bool IsShowing {
		get; private set;
	}
	
	protected override void Awake() {
		this.Init();
	}
	
	private void Init() {
		
		this.guiCamera = Singleton<GUIManager>.I.GUICamera;
		this.battleCamera = Singleton<BattleManager>.I.BattleCamera.camera;
		
		this.CacheTrans = this.transform;
		
		this.balloon.renderCamera = this.guiCamera;
		
		this.text.renderer.enabled = false;
		this.IsShowing = false;
		
		EnableAutoDestroy = true;
		
	}
	
	public override bool IsPlaying() {
		return IsShowing;
	}
	
	protected override void Update() {
		// Tracking runs only while a helper is set. The per-balloon random offset is added so that
		// stacked balloons spread apart.
		if (helper) { UpdateViewPortPosition(helper.WorldPosition + randomPos); }
	}
	
	private void LateUpdate() {
		
	}
	
	public void UpdateViewPortPosition(Vector3 target)
	{
		var viewPoint = Singleton<GUIManager>.I.GUICamera.WorldToViewportPoint(target);
		// Viewport x and y are kept within 0.1 to 0.9, with y lifted by 0.03 before clamping.
		this.viewPort.x = Mathf.Clamp(viewPoint.x, 0.1f, 0.9f);
		this.viewPort.y = Mathf.Clamp(viewPoint.y + 0.03f, 0.1f, 0.9f);
	}
	
	public override bool IsStop() {
		return !IsShowing;
	}
	
	public void Play(EmotionBalloonPositionHelper helper, string message, string spriteName, float duration) {
		// Stopping this object's tweens first cancels any fade still pending from an earlier play.
		iTween.Stop(this.gameObject);
		helper.UnRegister(this);
		
		this.helper = helper;

		this.text.color = Color.black;
		this.balloon.SetSprite(atlas, atlas.GetIndexByName(spriteName), false);
		this.balloon.color = Color.white;
		this.balloon.Commit();
		
		this.text.text = message;
		
		this.helper.Register(this);
		
		// Depth is read after Register, so the helper's set already contains this balloon when it
		// computes the depth.
		this.transform.localPosition = Vector3Utils.MergeZ(this.transform.localPosition, this.helper.Depth);
		
		this.Show(message, duration);
		
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Emote);
	}
	
	public override void Stop() {
		// Zero time and delay send the balloon through the same completion cleanup as a normal
		// fade.
		Hide(0f, 0f);
	}
	
	private void Show(string message, float duration)
	{
		this.IsShowing = true;
		float randScale = UnityEngine.Random.Range(0.7f, 1.0f);
		
		Hashtable arg = new Hashtable();
		arg["from"] = 0.0f;
		arg["to"] = 1.0f;
		arg["time"] = 0.2f;
		arg["onupdate"] = new Action<float>((t) =>
		{
			// At t = 0 with randScale 0.7, the scale is 1 + 1.4 × 0.7 = 1.98, easing down to 1 at
			// t = 1 over 0.2 seconds.
			this.balloon.scale = Vector2.one + (Vector2.one * this.scaleUp * randScale) * (1.0f - t);
			this.text.transform.localScale = Vector3.one + (Vector3.one * this.scaleUp * randScale) * (1.0f - t);
		});
		arg["easetype"] = iTween.EaseType.easeOutCubic;
		arg["oncomplete"] = new Action(() =>
		{
			// The fade starts after the pop-in finishes, waits 0.5 seconds and then lasts for the
			// given duration.
			Hide(duration, 0.5f);
		});
		
		// The offset grows with the helper's balloon count. The first balloon (count 1) gets zero,
		// and the second gets a random direction scaled by the camera distance.
		this.randomPos = (UnityEngine.Random.onUnitSphere * 1f) * Singleton<BattleManager>.I.BattleCamera.Distance * (this.helper.NumOfShowingEffects - 1);

		this.text.color = Color.black;
		this.balloon.color = Color.white;
		this.balloon.Commit();

		this.text.renderer.enabled = true;
		this.balloon.renderer.enabled = true;

		iTween.ValueTo(this.gameObject, arg);
	}
	
	private void Hide(float duration, float delay)
	{
		Hashtable arg = new Hashtable();
		arg["from"] = 1f;
		arg["to"] = 0f;
		arg["time"] = duration;
		arg["delay"] = delay;
		arg["onupdate"] = new Action<float>((t) =>
		{
			// Alpha follows t from 1 down to 0, while the colours stay black for the text and
			// white for the balloon.
			this.text.color = new Color(0f, 0f, 0f, t);
			this.balloon.color = new Color(1f, 1f, 1f, t);
			this.balloon.Commit();
		});
		arg["easetype"] = iTween.EaseType.easeInBack;
		arg["oncomplete"] = new Action(() =>
		{
			this.text.renderer.enabled = false;
			this.balloon.renderer.enabled = false;
			this.IsShowing = false;
			this.randomPos = Vector3.zero;
			// The helper is cleared here, so any later completion skips the unregister and only
			// resets the visuals.
			if (this.helper) {
				this.helper.UnRegister(this);
				
				this.CacheTrans.localPosition = Vector3.zero;
				
				this.helper = null;
			}
			
			if (EnableAutoDestroy) {
				Singleton<EffectManager>.I.DestroyEffect(this);
			}
		});
		iTween.ValueTo(this.gameObject, arg);
	}
	
	private void SetMessage(string message) {
		this.text.text = message;
	}
	
	public override void RefreshParticles() {
		
	}
	
	public override void SetRateRatio(float ratio) {
	}
	
	public override void Play() {}
}
