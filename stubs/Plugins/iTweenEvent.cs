// Stand-in of iTween's event component (iTweenEvent): a named tween kept on an object and started by Play.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The tween is <see cref="type"/> with the keys in <see cref="values"/> (set by whoever builds the object), run under
/// the name <see cref="tweenName"/>.
/// </summary>
public class iTweenEvent : MonoBehaviour
{
	public enum TweenType { MoveTo, MoveBy, ScaleTo, ScaleBy, RotateTo, RotateAdd, ColorTo, PunchScale, PunchPosition, ValueTo }

	public string tweenName = string.Empty;
	public TweenType type;
	public bool playAutomatically;
	public Hashtable values = new Hashtable();

	public static iTweenEvent GetEvent(GameObject obj, string name)
	{
		foreach (var e in obj.GetComponents<iTweenEvent>())
			if (e.tweenName == name) return e;
		throw new ArgumentException("No iTweenEvent named " + name + " on " + obj.name);
	}

	void Start()
	{
		if (playAutomatically) Play();
	}

	public void Play()
	{
		var args = new Hashtable(values);
		args["name"] = tweenName;
		switch (type) {
		case TweenType.MoveTo: iTween.MoveTo(gameObject, args); break;
		case TweenType.MoveBy: iTween.MoveBy(gameObject, args); break;
		case TweenType.ScaleTo: iTween.ScaleTo(gameObject, args); break;
		case TweenType.ScaleBy: iTween.ScaleBy(gameObject, args); break;
		case TweenType.RotateTo: iTween.RotateTo(gameObject, args); break;
		case TweenType.RotateAdd: iTween.RotateAdd(gameObject, args); break;
		case TweenType.ColorTo: iTween.ColorTo(gameObject, args); break;
		case TweenType.PunchScale: iTween.PunchScale(gameObject, args); break;
		case TweenType.PunchPosition: iTween.PunchPosition(gameObject, args); break;
		default: iTween.ValueTo(gameObject, args); break;
		}
	}

	public void Stop()
	{
		iTween.StopByName(gameObject, tweenName);
	}
}
