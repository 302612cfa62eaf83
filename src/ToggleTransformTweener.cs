/*
 * Moves this object between named poses taken from reference Transforms, either at once (Set) or
 * with iTween position, scale and rotation tweens (PlayTween). The current and previous pose names
 * are tracked together, and the first list entry is the starting pose after Awake or Init. When an
 * orientation change is flagged, LateUpdate applies the current pose again, or restarts a running
 * tween. OnAnimationCompleted is invoked by name after the tween time; it clears the animating
 * flag and runs the stored callback once.
 */
using UnityEngine;

public class ToggleTransformTweener : MonoBehaviour
{
	public enum State { Opened, Closed, Appear, Disappear }

	[System.Serializable]
	public class NamedTransform
	{
		public string name;
		public float time;
		public float delay;
		public Transform transform;
	}

	[System.Serializable]
	public class NamedTransforms
	{
		[SerializeField]
		private NamedTransform[] list;

		/// <summary>
		/// Returns the first entry whose name matches, or null when the list is unset or nothing
		/// matches.
		/// </summary>
		public NamedTransform Find(string name)
		{
			if (list == null) return null;

			return System.Array.Find(list, (NamedTransform e) =>
			                         {
				return e.name == name;
			});
		}

		public NamedTransform this[int index]
		{
			get
			{
				if (list == null) return null;
				return list[index];
			}
			set
			{
				if (list == null) return;
				list[index] = value;
			}
		}

		public NamedTransform this[string name]
		{
			get
			{
				return Find(name);
			}
		}

		/// <summary>
		/// Wraps around at the end: with 3 entries, the last one (index 2) gives (2 + 1) % 3 = 0,
		/// the first entry. Returns null when the name is absent.
		/// </summary>
		public NamedTransform GetNext(string name)
		{
			int index = System.Array.FindIndex(list, (NamedTransform e) => e.name == name);
			if (index < 0) return null;

			int nextIndex = (index + 1) % Count;
			return list[nextIndex];
		}

		public int Count
		{
			get
			{
				if (list == null) return 0;
				return list.Length;
			}
		}
	}

	[SerializeField]
	private NamedTransforms transforms;

	[SerializeField]
	private float time; // 必須で指定
	[SerializeField]
	private iTween.EaseType easetype;
	[SerializeField]
	private bool isLocal;

	[SerializeField]
	private bool enablePosition = true;
	[SerializeField]
	private bool enableScale = true;
	[SerializeField]
	private bool enableRotation = true;

	/// <summary>
	/// Holds the callback from the latest PlayTween. It is kept so that a restarted tween can pass
	/// it on, and it is cleared once it has run.
	/// </summary>
	private System.Action<GameObject> onAnimationFinished;

	private bool isAnimating;
	private bool transformUpdated;

	private string currentTransformName;
	private string previousTransformName;

	public string CurrentTransformName
	{
		get
		{
			return currentTransformName;
		}
	}

	/// <summary>
	/// Sampled at the end of every LateUpdate; OnOrientationChanged compares against it so that
	/// only a real change sets the flag.
	/// </summary>
	OrientationManager.Orientation priviousOrientation;

	// 開発は、Init()で初期化するのではなく、Inspector上での設定がデフォルトです
	[SerializeField]
	private string debugTransformName;

	/// <summary>
	/// Seeds both names with the first entry so that the name lookups in LateUpdate and PlayTween
	/// have a valid name before Init is called.
	/// </summary>
	private void Awake ()
	{
		if (transforms.Count > 0) {
			currentTransformName = transforms[0].name;
			previousTransformName = currentTransformName;
		}
	}

	/// <summary>
	/// Works only in a frame after an orientation change was flagged. When idle it re-applies the
	/// current pose; while animating it stops iTween and tweens toward the current name again.
	/// </summary>
	private void LateUpdate()
	{
		if (transformUpdated) {
			if (!isAnimating) {
				SetTransfrom(transforms[currentTransformName].transform);
			}
			else {
				// アニメ中に回転したら止める
				iTween.Stop(gameObject);
				SetTransfrom(transforms[previousTransformName].transform);
				PlayTween(currentTransformName, onAnimationFinished);
			}
		}

		transformUpdated = false;
		// Recorded every frame, whether or not a change was handled, so the next comparison is
		// against the latest mode.
		priviousOrientation = Singleton<OrientationManager>.I.CurrentMode;
	}

	/// <summary>
	/// Besides resetting to the first entry, this drops any pending callback and snaps to the pose
	/// without animation.
	/// </summary>
	public void Init()
	{
		if (transforms.Count > 0) {
			currentTransformName = transforms[0].name;
			previousTransformName = currentTransformName;
		}
		onAnimationFinished = null;

		// 初期位置を設定
		if (!string.IsNullOrEmpty(currentTransformName)) {
			Set(currentTransformName);
		}
	}

	/// <summary> アニメーションなしで、指定の場所に設定します </summary>
	public void Set(string nextName)
	{
		// Stops tweens first so that a running tween cannot overwrite the snapped pose. An unknown
		// name logs an error and leaves both names unchanged.
		iTween.Stop(gameObject);
		NamedTransform t = transforms[nextName];

		if (t == null) {
			Debug.LogError("[ToggleTransformTweener] " + nextName + " is not found");
			return;
		}

		SetTransfrom(t.transform);
		previousTransformName = currentTransformName;
		currentTransformName = t.name;
	}

	/// <summary> next Nameにアニメーションで移動させます </summary>
	public void PlayTween(string nextName, System.Action<GameObject> onAnimationFinished = null)
	{
		PlayTween(nextName, 0, onAnimationFinished);
	}

	public void PlayTween(string nextName, float delay, System.Action<GameObject> onAnimationFinished = null)
	{
		NamedTransform currentTransformObject = transforms[currentTransformName];
		NamedTransform nextTransformObject = transforms[nextName];

		if (nextTransformObject == null) {
			Debug.LogError("[ToggleTransformTweener] " + nextName + " is not found");
			return;
		}

		this.onAnimationFinished = onAnimationFinished;

		iTween.Stop(gameObject);
		// Snapping to the current pose makes every tween start from a named pose, not from
		// wherever an interrupted tween left the object.
		SetTransfrom(currentTransformObject.transform); // 必ず現在の状態を設定させる

		// A positive per-entry time wins over the serialized default: entry time 0 with the field
		// at 0.5 gives 0.5 s. A positive delay argument wins over the entry's delay: argument 0
		// with entry 0.2 gives 0.2 s.
		float t = nextTransformObject.time > 0.0f ? nextTransformObject.time : time;
		delay = delay > 0.0f ? delay : nextTransformObject.delay; // 引数あるのが優先
		if (enablePosition) {
			// Each iTween id and name joins this object's name, the tween kind and the target
			// name, so each kind has its own id per target.
			iTween.MoveTo(gameObject, iTween.Hash(
				"id", name + "MoveTo" + nextTransformObject.name,
				"name", name + "MoveTo" + nextTransformObject.name,
				"position", nextTransformObject.transform,
				"time", t,
				"delay", delay,
				"easetype", easetype,
				"looptype", iTween.LoopType.none,
				"islocal", isLocal
			));
		}

		if (enableScale) {
			iTween.ScaleTo(gameObject, iTween.Hash(
				"id", name + "ScaleTo" + nextTransformObject.name,
				"name", name + "ScaleTo" + nextTransformObject.name,
				"scale", nextTransformObject.transform,
				"time", t,
				"delay", delay,
				"easetype", easetype,
				"looptype", iTween.LoopType.none
			));
		}

		if (enableRotation) {
			iTween.RotateTo(gameObject, iTween.Hash(
				"id", name + "RotateTo" + nextTransformObject.name,
				"name", name + "RotateTo" + nextTransformObject.name,
				"rotation", nextTransformObject.transform,
				"time", t,
				"delay", delay,
				"easetype", easetype,
				"islocal", isLocal,
				"looptype", iTween.LoopType.none
			));
		}

		// OnAnimationCompleted is invoked by name t seconds after this call.
		Invoke("OnAnimationCompleted", t);

		isAnimating = true;
		previousTransformName = currentTransformName;
		// The names switch as soon as the tween starts, so CurrentTransformName already reports
		// the destination while the object is still moving.
		currentTransformName = nextName;
	}

	public void PlayNextTween()
	{
	}

	/// <summary>アニメーションを止めて、指定の場所に変更させます </summary>
	public void StopCurrentTween()
	{
		// Jumps straight to the destination pose; because Set runs with the same name, previous
		// and current end up equal.
		iTween.Stop(gameObject);
		Set(currentTransformName);
	}

	/// <summary>
	/// The callback is cleared after it runs, so each PlayTween callback fires at most once.
	/// </summary>
	private void OnAnimationCompleted()
	{
		isAnimating = false;
		if (onAnimationFinished != null) {
			onAnimationFinished(gameObject);
			onAnimationFinished = null;
		}
	}

	// 定義されている値を設定
	private void SetTransfrom(Transform t)
	{
		// isLocal chooses local or world position and rotation. Scale is always copied as
		// localScale, and a null Transform is ignored.
		if (t == null) return;

		if (isLocal) {
			if (enablePosition) {
				transform.localPosition = t.localPosition;
			}
			if (enableRotation) {
				transform.localRotation = t.localRotation;
			}
		}
		else {
			if (enablePosition) {
				transform.position = t.position;
			}
			if (enableRotation) {
				transform.rotation = t.rotation;
			}
		}
		if (enableScale) {
			transform.localScale = t.localScale;
		}
	}

	/// <summary>
	/// Only raises a flag; LateUpdate does the repositioning in the same frame's late pass.
	/// </summary>
	private void OnOrientationChanged (OrientationManager.Orientation o)
	{
		if (o != priviousOrientation) {
			transformUpdated = true;
		}
	}

	/// <summary>
	/// Edit-mode preview only. An empty debug name runs Init, which snaps to the first entry;
	/// otherwise the object snaps to the named debug pose if it exists.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (Application.isPlaying) return;

		if (string.IsNullOrEmpty(debugTransformName)) {
			Init();
		}
		if (transforms.Count <= 0)
			return;

		currentTransformName = transforms[0].name;
		previousTransformName = currentTransformName;

		NamedTransform nt = transforms[debugTransformName];

		if (nt == null || nt.transform == null)
			return;

		SetTransfrom(nt.transform);
	}
}
