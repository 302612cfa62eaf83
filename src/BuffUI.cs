/*
 * Floats a camera-facing panel of buff icons above Target and shows them one at a time. AddIcon
 * loads an icon prefab, parents it here, labels it with the signed value and hides it. Every 2.25
 * s, Update fades in the icon at CurrentIconIndex, fades out the rest, raises IconChanged, then
 * moves the index on with wraparound. LateUpdate rotates the panel toward the camera, scales it
 * with camera distance and bobs it above Target by Height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// icon container class that handle timer and position
/// </summary>
public class BuffUI : MonoBehaviour
{
	private const float SCALE = 0.15f;
	private const float UPDOWN = 0.02f;
	private const float UPDOWN_FREQUENCY = 0.75f;

	public Transform Target;
	private Transform _cacheTransform;
	private float _timer = 0;
	private List<BuffIcon> _BuffIcons = new List<BuffIcon>();
	public event EventHandler IconChanged;

	public int CurrentIconIndex { get; set; }
	public float Height { get; set; }
	public List<BuffIcon> Icons { get { return _BuffIcons; } }

	public BuffIcon CurrentIcon
	{
		// Null whenever the index is out of range, e.g. before any icon exists.
		get { return (CurrentIconIndex >= 0 && CurrentIconIndex < Icons.Count) ? Icons[CurrentIconIndex] : null; }
	}

	public void AddIcon(BUFF_TYPE buffType, float buffValue)
	{
		BuffIcon icon = (BuffIcon)Instantiate(Resources.Load("Prefabs/Battle/UI/BuffIcon", typeof(BuffIcon)));

		icon.transform.parent = transform;
		icon.transform.localPosition = Vector3.zero;
		icon.transform.localRotation = Quaternion.identity;
		icon.transform.localScale = Vector3.one;

		icon.CreateIcon(buffType, buffValue);

		// Zero counts as positive: SPEED at -5 reads "-5", other types at 10 read "+10%".
		string sign = (buffValue >= 0) ? "+" : "-";
		string unit = (buffType == BUFF_TYPE.SPEED) ? string.Empty : "%";
		icon.TextMesh.text = sign + Mathf.Abs(buffValue).ToString() + unit;

		// New icons stay hidden until Update's next cycle fades in the current one.
		icon.Hide();

		_BuffIcons.Add(icon);
	}

	protected virtual void OnIconChanged(EventArgs e)
	{
		if (IconChanged != null) IconChanged(this, e);
	}

	public void ClearIcons()
	{
		foreach (BuffIcon icon in Icons)
		{
			icon.FadeOut();
			// Destroyed once FadeOut's 0.3 s tween has run.
			Destroy(icon.gameObject, 0.3f);
		}

		// Clearing after the loop keeps the list unchanged while it is enumerated.
		Icons.Clear();

		OnIconChanged(EventArgs.Empty);
	}

	#region Unity Method

	private void Awake()
	{
		_cacheTransform = transform;
	}

	private void Update()
	{
		// The early return also keeps the modulo below from dividing by zero.
		if (_BuffIcons.Count <= 0) return;

		// _timer starts at 0, so the first cycle runs on the first frame after an icon is added.
		_timer -= Time.deltaTime;
		if (_timer <= 0)
		{
			for (int b = 0; b < _BuffIcons.Count; b++)
			{
				if (b == CurrentIconIndex)
				{
					_BuffIcons[b].FadeIn();
				}
				else
				{
					_BuffIcons[b].FadeOut();
				}
			}

			OnIconChanged(EventArgs.Empty);

			// With three icons the shown index goes 0, 1, 2, 0.
			CurrentIconIndex++;
			CurrentIconIndex = CurrentIconIndex % _BuffIcons.Count;
			_timer = 2.25f;
		}

	}

	private void LateUpdate()
	{
		Camera camera = Singleton<BattleManager>.I.BattleCamera.camera;

		//rotation
		_cacheTransform.rotation = Quaternion.LookRotation(-camera.transform.forward);

		//scale
		float distance = (transform.position - camera.transform.position).magnitude;
		// Half the vertical FOV in radians; at 60° and distance 10, worldScreenHeight is about
		// 11.5 and the scale is about 1.73.
		float frustumHeight = camera.fieldOfView * Mathf.Deg2Rad / 2f;
		float worldScreenHeight = distance * 2f * Mathf.Tan(frustumHeight);

		Vector3 targetScale = Vector3.one * worldScreenHeight * SCALE;
		// A lerp factor of 1 returns targetScale exactly.
		_cacheTransform.localScale = Vector3.Lerp(_cacheTransform.localScale, targetScale, 1);

		//position
		float upDown = Height + Mathf.Sin(2 * Mathf.PI * UPDOWN_FREQUENCY * Time.time) * UPDOWN;
		float leftRight = 0;
		Vector3 pos = Target.position + Vector3.up * upDown + camera.transform.right * leftRight;
		_cacheTransform.position = Vector3.Lerp(_cacheTransform.position, pos, 1);
	}

	private void OnDrawGizmos()
	{
		Camera camera = Singleton<BattleManager>.I.BattleCamera.camera;
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(camera.transform.position, camera.transform.forward * 100f);
	}

	#endregion

}
