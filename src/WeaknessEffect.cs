/*
 * Shows a sprite marker that follows a character on screen. Play stores the character and pops the
 * sprite in from zero scale over 0.2 seconds. After a 0.3-second delay, Hide then grows the sprite
 * to twice its size while fading it out over the given duration, and finally hands the object to
 * EffectManager for destruction. LateUpdate places the marker at the character's top, projected
 * through the battle camera into clamped viewport coordinates. The sprite renders through the GUI
 * camera.
 */
using UnityEngine;
using System.Collections;
using System;

public class WeaknessEffect : EffectBase {
	
	[SerializeField] private exSprite sprite;
	[SerializeField] private exViewportPosition viewPort;
	
	private Camera guiCamera;		// GUIカメラ
	private Camera battleCamera;	// バトルカメラ
	
	private Transform cacheTrans;
	/// <summary>
	/// -10 while active and reset to 0 when the hide finishes. UpdateViewPortPosition copies it
	/// into the z position.
	/// </summary>
	private float depth;
	
	public bool IsShowing {
		get;
		private set;
	}
	public CharacterBase Owner
	{
		get;
		private set;
	}
	
	#region MonoBehaviour methods
	protected override void Awake()
	{
		Init();
	}
	
	private void Init() {
		// Both cameras come from singletons, so GUIManager and BattleManager must exist before
		// this effect awakes.
		guiCamera		= Singleton<GUIManager>.I.GUICamera;
		battleCamera	= Singleton<BattleManager>.I.BattleCamera.GetComponent<Camera>();
		
		depth = -10.0f;
		
		cacheTrans = transform;
		
		sprite.renderCamera = guiCamera;
		sprite.renderer.enabled = false;
		IsShowing = false;
		
		// EnableAutoDestroy is set to true once, when the effect is set up.
		EnableAutoDestroy = true;
	}
	
	private void LateUpdate()
	{
		// 攻撃対象が消えたら追従しない
		if(Owner != null) {
			// The anchor is the owner's position raised by MaxBound.y, so the marker sits above
			// the character. Running in LateUpdate uses the owner's position from after this
			// frame's Update.
			UpdateViewPortPosition( Owner.CacheTrans.position.AddY( Owner.MaxBound.y ) );
		}
	}
	#endregion
	
	
	public void UpdateViewPortPosition( Vector3 target )
	{
		var v = battleCamera.WorldToViewportPoint( target  );
		// Clamping keeps the marker on screen. A viewport x of 1.2 becomes 0.905.
		viewPort.x = Mathf.Clamp(v.x, 0.07f, 0.905f);
		// The marker sits 0.05 below the projected point before clamping, so a y of 0.5 becomes
		// 0.45.
		viewPort.y = Mathf.Clamp(v.y - 0.05f, 0.07f, 0.905f);
		cacheTrans.position = cacheTrans.position.MergeZ( depth );
		
	}
		
	
	#region EffectBase methods
	public override bool IsStop()
	{
		// IsStop and IsPlaying both follow IsShowing, which Show sets and the end of Hide clears.
		return !IsShowing;
	}
	
	public override bool IsPlaying()
	{
		return IsShowing;
	}

	public override void RefreshParticles()
	{
	}

	public override void SetRateRatio( float ratio )
	{
	}

	/// <summary>
	/// This parameterless override does nothing; the effect starts only through Play(owner,
	/// duration).
	/// </summary>
	public override void Play()
	{
	}

	#endregion
	
	public void Play( CharacterBase Owner, float duration )
	{
		// Storing the owner makes LateUpdate start tracking that character from the next frame.
		this.Owner = Owner;
		Show( duration );
	}
	
	public override void Stop()
	{
		// Runs the hide with zero time and delay; its completion handler hides the sprite and
		// destroys the effect.
		Hide( 0f, 0f );
	}
	
	
	private void Show( float duration )
	{
		IsShowing = true;
		
		// Stopping earlier tweens on this object lets a repeat Play restart cleanly instead of
		// running two animations at once.
		iTween.Stop(this.gameObject);
		
		var args = new Hashtable();
		args["from"] = 0.0f;
		args["to"] = 1.0f;
		args["time"] = 0.2f;
		args["onupdate"] = new System.Action<float>( (t) => 
		{
			// The sprite scale rises from 0 to 1 as t goes from 0 to 1.
			sprite.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
		});
		args["easetype"] = iTween.EaseType.easeOutCubic;
		args["oncomplete"] = new System.Action(()=>
		{
			// The fade-out is chained to the end of the pop-in and waits a further 0.3 seconds
			// before starting.
			Hide(duration, 0.3f);
			
		});
		
		// The sprite is reset and committed before the renderer is enabled, so the first visible
		// frame is already at zero scale and full white.
		sprite.transform.localScale = Vector3.zero;
		sprite.color = Color.white;
		sprite.offset = Vector2.zero;
		sprite.Commit();
		sprite.renderer.enabled = true;
		
		iTween.ValueTo(this.gameObject, args);
	}
	
	private void Hide( float duration, float delay)
	{
		var args = new Hashtable();
		args["from"] = 1.0f;
		args["to"] = 0.0f;
		args["time"] = duration;
		args["delay"] = delay;
		args["onupdate"] = new System.Action<float>( (t) => 
		{
			// t runs from 1 to 0, so the scale grows from 1 to 2 while the alpha falls. At t =
			// 0.25 the scale is 1.75 and the alpha is 0.25.
			sprite.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one*2.0f, 1.0f - t);
			sprite.color = new Color(1.0f, 1.0f, 1.0f, t);
			sprite.Commit();
		});
		args["easetype"] = iTween.EaseType.easeInBack;
		args["oncomplete"] = new System.Action(()=>
		{
			sprite.renderer.enabled = false;
			IsShowing = false;
			depth = 0f;
			// The marker is handed back to EffectManager only after its renderer is off and
			// IsShowing is false.
			Singleton<EffectManager>.I.DestroyEffect( this );
			
		});
		
		iTween.ValueTo(this.gameObject, args);
	}
}
