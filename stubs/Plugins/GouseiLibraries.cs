// Stand-in of the DorrezoWide libraries that src/Menu_GouseiMain.cs names: effect player, tweening, motion keys, master content, effect spawner.
using System;
using System.Collections;
using UnityEngine;

namespace DorrezoWide
{
	/// <summary>Effect player of a model's effect object. It keeps its state and draws nothing.</summary>
	public class GFX8 : MonoBehaviour
	{
		public bool isPlaying;
		public bool loop;

		public void Play(int index, int frame, int layer)
		{
			isPlaying = true;
		}

		public void SetLoop(bool value)
		{
			loop = value;
		}
	}

	/// <summary>A motion-clip replacement on a model, found by its id; changing the id switches the clip it stands for.</summary>
	public class CWReplace : MonoBehaviour
	{
		public string id;
	}

	/// <summary>Names of the character motions, as the animator states are called.</summary>
	public static class CharaMotionDefine
	{
		public enum ActKeyName
		{
			attack01,
			hurt01,
			down01,
		}
	}

	/// <summary>Resource paths of the master content.</summary>
	public static class MasterContents
	{
		public static class gacha
		{
			public const string kaikaku_start = "kaikaku_start";
		}
	}

	/// <summary>Spawns effects that remove themselves after their life time.</summary>
	public class GachaEffectSpawner : MonoBehaviour
	{
		/// <summary>Returns the spawned effect; null, with a warning, when there is no resource at the path.</summary>
		public GameObject SpawnInstantEffect(string path, float lifeTime, Vector3 position)
		{
			GameObject prefab = Resources.Load(path) as GameObject;
			if (prefab == null)
			{
				Debug.LogWarning("GachaEffectSpawner: no effect at " + path);
				return null;
			}
			GameObject effect = (GameObject)Instantiate(prefab, position, Quaternion.identity);
			Destroy(effect, lifeTime);
			return effect;
		}
	}

	public enum Easing
	{
		InQuadratic,
	}

	public static class Tweening
	{
		/// <summary>A coroutine: onStart once, then onUpdate every frame until time seconds of game time have passed.</summary>
		public static IEnumerator Do(Action onStart, Action onUpdate, float time, Easing easing)
		{
			onStart();
			for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
			{
				onUpdate();
				yield return null;
			}
			onUpdate();
		}
	}
}

namespace DorrezoWide.EX2D
{
	/// <summary>Plays a rotating text animation. It keeps its state and draws nothing.</summary>
	public class RotateAnimationPlayer : MonoBehaviour
	{
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
		}
	}
}
