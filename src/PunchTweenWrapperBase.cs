/*
 * Plays an iTween tween on this GameObject and can put the transform back to its rest pose
 * afterward. Init, called from Awake, captures the local position, scale and rotation and then
 * calls the subclass's InitImpl. Play stops any running tween with the same name, rebuilds the
 * shared parameter hashtable and passes control to PlayImpl. When a non-looping tween ends,
 * OnAnimationCompleted restores the flagged parts and raises AnimationCompleted.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class PunchTweenWrapperBase : MonoBehaviour
{
	public event Action AnimationCompleted;

	/// <summary>
	/// The same name goes into the hashtable and into StopByName. Start replaces null or empty with
	/// a default, so the stop in ResetTween targets the tween that Play starts.
	/// </summary>
	[SerializeField] string  name            = null;
	[SerializeField] bool    playAutomatically = false;
	[SerializeField] Vector3 amount;
	[SerializeField] float   time;
	[SerializeField] iTween.LoopType looptype = iTween.LoopType.none;
	
	/// <summary>
	/// Rebuilt on every Play that gets past the active check, and read by subclasses in PlayImpl.
	/// It stays null until the first such Play.
	/// </summary>
	Hashtable _resultHash;
	protected Hashtable ResultHash
	{
		get { return this._resultHash; }
	}
	
	/// <summary>
	/// All three flags are false here. Subclasses set them to choose which parts of the captured
	/// pose ResetTween restores.
	/// </summary>
	protected bool resetPosition = false;
	protected bool resetScale    = false;
	protected bool resetRotation = false;
	
	abstract protected void InitImpl();
	abstract protected void PlayImpl();

	Vector3    defaultPosition;
	Vector3    defaultScale;
	Quaternion defaultRotation;

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		// This snapshot is the rest pose that ResetTween returns to. Calling Init again later
		// re-captures whatever the transform holds at that moment.
		this.defaultPosition = this.transform.localPosition;
		this.defaultScale    = this.transform.localScale;
		this.defaultRotation = this.transform.localRotation;
		
		iTween.Init(this.gameObject);

		InitImpl();
	}

	void Start () 
	{
		if (string.IsNullOrEmpty(this.name))
		{
			this.name = "PunchTween";
		}

		AssignDummyTween();
	
		if (this.playAutomatically)
		{
			Play();
		}
	}

	public void ResetTween()
	{
		// Stopping the named tween first keeps an earlier run from moving the transform again
		// after the restore below.
		iTween.StopByName(this.gameObject, this.name);
	
		if (this.resetScale)
		{
			this.transform.localScale = this.defaultScale;
		}
		if (this.resetPosition)
		{
			this.transform.localPosition = this.defaultPosition;
		}
		if (this.resetRotation)
		{
			this.transform.localRotation = this.defaultRotation;
		}
	}

	public void Play()
	{
		ResetTween();

		// An inactive object has still been reset, but no tween is built or started.
		if (!this.gameObject.activeSelf)
		{
			return;
		}
		
		// oncomplete is given as a method name, so iTween reaches OnAnimationCompleted by message
		// rather than through a delegate. Renaming that method silently stops completion handling.
		this._resultHash = iTween.Hash(
			"name",       this.name,
			"amount",     this.amount,
			"time",       this.time,
			"looptype",   this.looptype,
			"oncomplete", "OnAnimationCompleted"
		);
	
		PlayImpl();
	}

	void OnAnimationCompleted()
	{
		// Looping tweens never reach the reset or the event here. Subscribers only hear about
		// tweens whose looptype is none.
		if (this.looptype == iTween.LoopType.none)
		{
			ResetTween();
			
			if (this.AnimationCompleted != null)
			{
				this.AnimationCompleted();
			}
		}
	}


	void AssignDummyTween()
	{
		// Starts a ten-second linear looping tween named Dummy whose update callback does nothing.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"name",   "Dummy",
			"time",   10.0f,
			"from",   0.0f,
			"to",     1.0f,
			"looptype", iTween.LoopType.loop,
			"easetype", iTween.EaseType.linear,
			"onupdate", (Action) (()=>{/* do nothing */})
		));
	}
}
