/*
 * Plays a flipbook animation on a MeshFilter. The active MeshAnimationClip holds an ordered list
 * of meshes, each with its own duration, and Update swaps the filter's mesh as time accumulates.
 * Playing by name looks the clip up in the serialized list and resets the timer and frame index.
 * Awake can start the serialized current clip automatically. Playback wraps to frame 0 after the
 * last frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class MeshAnimation : MonoBehaviour {
	/// <summary>
	/// 現在のアニメーション
	/// </summary>
	[SerializeField]
	private MeshAnimationClip m_Current = null;

	/// <summary>
	/// クリップリスト
	/// </summary>
	[SerializeField]
	private List<MeshAnimationClip> m_ClipList = new List<MeshAnimationClip>();

	/// <summary>
	/// 開始と同時に再生
	/// </summary>
	[SerializeField]
	private bool m_IsPlayAutomatically = false;


	private bool m_IsPlay = false;
	private MeshFilter m_CacheMeshFilter = null;
	private float m_AnimateTimer = 0.0f;
	private int m_FrameCount = 0;

	private void Awake()
	{
		m_IsPlay = false;	
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if(null != meshFilter)
			m_CacheMeshFilter = meshFilter;
				
		if(true == IsPlayAutomatically)
		{
			// Unity's object-to-bool conversion is true only for an assigned, live clip.
			if(true == m_Current)
				Play(m_Current);
		}
	}
	

	/// <summary>
	/// メッシュをアニメーションさせる。
	/// </summary>
	void Update () 
	{
		if(false == m_IsPlay)
			return;

		if(null == CurrentClip)
			return;

		if(m_FrameCount >= CurrentClip.ClipList.Count)
			m_FrameCount = 0;		

		m_AnimateTimer += Time.deltaTime;
		// The comparison is strict. With a frame time of 0.1 and 0.016 s per frame, the timer
		// passes 0.1 on the seventh frame (0.112), and resetting it to zero drops the 0.012
		// overshoot.
		if(CurrentClip.ClipList[m_FrameCount].time < m_AnimateTimer)
		{
			m_AnimateTimer = 0.0f;
			++m_FrameCount;
			if(m_FrameCount >= CurrentClip.ClipList.Count)					
				m_FrameCount = 0;		

			// Play assigns no mesh itself, so frame 0's mesh appears only after playback wraps
			// around.
			SetMesh(CurrentClip.ClipList[m_FrameCount].mesh);
		}
	}

	/// <summary>
	/// メッシュ変更.
	/// </summary>
	private void SetMesh(Mesh mesh)
	{		
		if(null == m_CacheMeshFilter || null == mesh)
			return ;		
		m_CacheMeshFilter.mesh = mesh;
	}

	/// <summary>
	/// 再生
	/// </summary>
	/// <param name="clip">Clip.</param>
	private void Play(MeshAnimationClip clip = null){
		
		if(null == clip)
			return;

		if(null == m_CacheMeshFilter)
			return;
					
		m_Current = clip;
		m_IsPlay = true;
		m_AnimateTimer = 0.0f;
		m_FrameCount = 0;
	}
	
	/// <summary>
	/// 再生
	/// </summary>
	/// <param name="name">Name.</param>
	public void Play(string name = "")
	{		
		if(false == string.IsNullOrEmpty(name))
		{
			foreach(MeshAnimationClip anim in ClipList)
			{
				// The match is exact and case-sensitive, and the first clip with the name wins; an
				// unknown name leaves playback unchanged.
				if(anim.name.Equals(name))
				{
					Play(anim);
					return;
				}
			}
			return;
		}

		//名前指定でない場合は現在のクリップで再生
		if(m_Current != null)
			Play(CurrentClip);		
	}

	/// <summary>
	/// 現在のクリップ取得
	/// </summary>
	public MeshAnimationClip CurrentClip
	{
		get{ return m_Current; }
	}

	/// <summary>
	/// クリップリスト取得
	/// </summary>
	public List<MeshAnimationClip> ClipList
	{
		get{ return m_ClipList; }
	}

	/// <summary>
	/// 開始時に自動で再生するかどうか
	/// </summary>
	public bool IsPlayAutomatically
	{
		get{ return m_IsPlayAutomatically; }
	}

	/// <summary>
	/// 再生中かどうか
	/// </summary>
	public bool Playing
	{
		get{ return m_IsPlay; }
	}
}
