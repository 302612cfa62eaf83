// Stand-in of the ex2D sprite plug-in: exSpriteAnimClip, exSpriteAnimation and exViewportPosition.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A sprite animation: frames (atlas element and length in seconds) played at speed, once or looping.</summary>
public class exSpriteAnimClip : ScriptableObject
{
	/// <summary>What the sprite shows when the clip stops.</summary>
	public enum StopAction { DoNothing, DefaultSprite, Hide, Destroy }

	[Serializable]
	public class FrameInfo
	{
		public exAtlas atlas;
		public int index;
		public float length = 0.1f;
	}

	public WrapMode wrapMode = WrapMode.Once;
	public StopAction stopAction;
	public float speed = 1f;
	public List<FrameInfo> frameInfos = new List<FrameInfo>();
}

/// <summary>
/// Plays clips on the exSprite beside it, found by name. The sprite shown before the first clip is the default sprite.
/// Play starts a clip at its first frame; Update advances it by Time.deltaTime x speed; Stop ends it with the clip's
/// stop action and disables the component; SetFrame shows one frame without starting playback; Resume enables.
/// </summary>
[RequireComponent(typeof(exSprite))]
public class exSpriteAnimation : MonoBehaviour
{
	public exSpriteAnimClip defaultAnimation;
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	public bool playAutomatically;

	exSpriteAnimClip current;
	float time;
	bool playing, remembered;
	exAtlas defaultAtlas;
	int defaultIndex;

	void Awake()
	{
		if (playAutomatically && defaultAnimation != null) Play(defaultAnimation.name);
	}

	internal void SetDefaultSprite(exAtlas atlas, int index)
	{
		remembered = true;
		defaultAtlas = atlas;
		defaultIndex = index;
	}

	/// <summary>The clip of that name among animations, else the default clip if it has that name.</summary>
	exSpriteAnimClip Find(string name)
	{
		if (!remembered) {
			var sprite = GetComponent<exSprite>();
			SetDefaultSprite(sprite.atlas, sprite.index);
		}
		foreach (var clip in animations)
			if (clip != null && clip.name == name) return clip;
		return defaultAnimation != null && defaultAnimation.name == name ? defaultAnimation : null;
	}

	public void Play(string name)
	{
		var clip = Find(name);
		if (clip == null) return;
		current = clip;
		time = 0f;
		playing = true;
		enabled = true;
		Show(0);
	}

	public void Stop()
	{
		bool was = playing;
		playing = false;
		enabled = false;
		if (!was || current == null) return;
		var sprite = GetComponent<exSprite>();
		switch (current.stopAction) {
		case exSpriteAnimClip.StopAction.DefaultSprite:
			if (defaultAtlas != null) sprite.SetSprite(defaultAtlas, defaultIndex);
			break;
		case exSpriteAnimClip.StopAction.Hide:
			GetComponent<Renderer>().enabled = false;
			break;
		case exSpriteAnimClip.StopAction.Destroy:
			Destroy(gameObject);
			break;
		}
	}

	public void Resume()
	{
		enabled = true;
	}

	/// <summary>Shows frame index of the named clip, if both exist.</summary>
	public void SetFrame(string name, int index)
	{
		var clip = Find(name);
		if (clip == null || index < 0 || index >= clip.frameInfos.Count) return;
		current = clip;
		time = 0f;
		for (int i = 0; i < index; i++) time += clip.frameInfos[i].length;
		Show(index);
	}

	/// <summary>With an empty name, whether any clip plays.</summary>
	public bool IsPlaying(string name)
	{
		return playing && (string.IsNullOrEmpty(name) || (current != null && current.name == name));
	}

	void Show(int frame)
	{
		var info = current.frameInfos.Count > frame ? current.frameInfos[frame] : null;
		if (info != null && info.atlas != null) GetComponent<exSprite>().SetSprite(info.atlas, info.index);
	}

	void Update()
	{
		if (!playing || current == null || current.frameInfos.Count == 0) return;
		float length = 0f;
		foreach (var f in current.frameInfos) length += f.length;
		time += Time.deltaTime * current.speed;
		float t = time;
		if (time >= length) {
			if (current.wrapMode != WrapMode.Loop || length <= 0f) {
				Show(current.frameInfos.Count - 1);
				Stop();
				return;
			}
			t = time %= length;
		}
		int frame = 0;
		while (frame < current.frameInfos.Count - 1 && t >= current.frameInfos[frame].length) t -= current.frameInfos[frame++].length;
		Show(frame);
	}
}

/// <summary>Each frame places the object at viewport point (x, y) of the render camera of the plane beside it (else the main camera), keeping its z.</summary>
public class exViewportPosition : MonoBehaviour
{
	public float x, y;

	void LateUpdate()
	{
		var plane = GetComponent<exPlane>();
		Camera cam = plane != null && plane.renderCamera != null ? plane.renderCamera : Camera.main;
		if (cam == null) return;
		Vector3 pos = transform.position;
		Vector3 p = cam.ViewportToWorldPoint(new Vector3(x, y, pos.z - cam.transform.position.z));
		p.z = pos.z;
		transform.position = p;
	}
}
