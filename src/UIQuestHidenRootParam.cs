/*
 * Lists hidden routes. Each entry names a route and the prefab used for its pieces, and holds a
 * base position and rotation, a local X rotation for pieces, the piece positions, and the player
 * locator numbers it unlocks. Only RootName and RootBasePos have setters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 隠しルート情報.
public class UIQuestHidenRootParam : ScriptableObject
{
	// 隠しルートリスト.
	[SerializeField]
	private List<HidenRoot> m_HidenRootList = new List<HidenRoot>();
	/// <summary>
	/// The list itself is returned, so edits made through it change the asset's data in memory.
	/// </summary>
	public List<HidenRoot> HidenRootList { get { return this.m_HidenRootList; } }

	// 情報要素クラス.
	[Serializable]
	public class HidenRoot
	{
		// ルート名.
		[SerializeField]
		private string m_RootName = string.Empty;
		public string RootName { get { return this.m_RootName; } set { this.m_RootName = value; } }

		// ピースのプレハブ名.
		[SerializeField]
		private string m_PrefabName = string.Empty;
		public string PrefabName { get { return this.m_PrefabName; } }

		// ピースを並べていく基準点.
		[SerializeField]
		private Vector3 m_RootBasePos;
		public Vector3 RootBasePos { get { return this.m_RootBasePos; } set { this.m_RootBasePos = value; } }

		// pararent.transform.rotateに設定する値.
		[SerializeField]
		private Vector3 m_RootBaseRotate;
		public Vector3 RootBaseRotate { get { return this.m_RootBaseRotate; } }
	
		// ピースのlocalRotateを調整する値.
		[SerializeField]
		private float m_PieceLocalRotateX;
		public float PieceLocalRotateX { get { return this.m_PieceLocalRotateX; } }

		// ピース座標のリスト.
		[SerializeField]
		private List<Vector3> m_RootPoslist = new List<Vector3>();
		public List<Vector3> RootPosList { get { return this.m_RootPoslist; } }

		// 開放で配置するプレイヤーロケータ.
		[SerializeField]
		private List<int> m_UnlockPlayerLocatorList = new List<int>();
		public List<int> UnlockPlayerLocatorList { get { return this.m_UnlockPlayerLocatorList; } }
	}

}
