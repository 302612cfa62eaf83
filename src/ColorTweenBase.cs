/*
 * Animates a colour from fromColor to toColor with iTween and leaves it to subclasses to say which
 * object hosts the tween, what the default colour is and how each frame's value is applied. The
 * default colour is captured in Awake so that Stop can cancel the named tween and restore that
 * colour.
 */
using UnityEngine;

public abstract class ColorTweenBase : MonoBehaviour {

	[SerializeField]
	private string			name;
	public Color			fromColor;
	public Color			toColor;
	[SerializeField]
	private float			time;
	[SerializeField]
	private iTween.EaseType easetype;
	[SerializeField]
	private iTween.LoopType	looptype;
	[SerializeField]
	private bool			playAutomatically;

	private Color			defaultColor;

	void Awake ()
	{
		defaultColor = GetDefaultColor ();
	}

	private void Start()
	{
		if (string.IsNullOrEmpty (name)) {
			name = "ColorTween";
		}
		if (playAutomatically)
		{
			Play();
		}
	}

	protected abstract GameObject targetObject { get; }

	protected abstract Color GetDefaultColor();
	protected abstract void OnColorUpdated(Color color);

	public void Play()
    {
		iTween.ValueTo(targetObject, iTween.Hash(
			"name",		name,
			"from",		fromColor,
			"to",		toColor,
			"time",		time,
			"easetype",	easetype,
			"looptype",	looptype,
			"onupdate", (System.Action<Color>)OnColorUpdated
        ));
	}

	public void Stop()
    {
		iTween.StopByName (targetObject, name);
		OnColorUpdated (defaultColor);
	}
}
