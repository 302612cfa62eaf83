/*
 * Describes one mesh animation: a loop type that defaults to ONCE, and an ordered list of Clip
 * entries, each pairing a mesh with the seconds it stays shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MeshAnimationClip : ScriptableObject {
	/// <summary>
	/// 再生タイプ
	/// </summary>
	public enum LOOP_TYPE
	{
		ONCE = 0,

		LOOP,

		PINGPONG,
	}

	[SerializeField]
	private LOOP_TYPE m_LoopType = LOOP_TYPE.ONCE;

	[SerializeField]
	private List<Clip> m_ClipList = new List<Clip>();

	public List<Clip> ClipList
	{
		get{ return m_ClipList; }
	}

	public LOOP_TYPE LoopType
	{
		get{ return m_LoopType; }
	}

	[Serializable]
	public class Clip
	{
		public Mesh mesh;
		public float time;
	}
}
