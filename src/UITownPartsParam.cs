/*
 * Holds the data for one quest town screen: the names of the tab object, prefab and asset bundle
 * used by a production tool, a masked base position and scale, the scrollable extent, the pickable
 * objects with their appear animation settings, and speech balloon positions. Both lists have
 * public setters, so tools can rebuild the data in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITownPartsParam : ScriptableObject
{
	public int DATA_VERSION;

	[Flags]
	public enum APPEAR_TYPE
	{
		/// <summary>
		/// These are bit flags: FLAT is 1, SCALE_UP is 2 and JUMP is 4, and SCALE_UPnJUMP is 6,
		/// combining the last two. No member is zero, so test a combined value with (type &amp;
		/// JUMP) != 0 rather than equality.
		/// </summary>
		FLAT		= 1,
		SCALE_UP	= 1 << 1,
		JUMP		= 1 << 2,

		SCALE_UPnJUMP = SCALE_UP | JUMP,
	}

	public UITownPartsParam()
	{

	}

	/// <summary>
	/// パラム名
	/// [Description] 画面中央上部のタブを所持しているゲームオブジェクト名
	/// </summary>
	[SerializeField]
	private string m_ParamName = "Map Param";
	public string ParamName { get { return this.m_ParamName; } }
	
	/// <summary>
	/// 制作ツールの処理使用するプレハブ名
	/// [Exception] 定義されていない.assetbundle名に設定したプレハブ名.
	/// </summary>
	[SerializeField]
	private string m_TargetPrefabName = "Town_01_01";
	/// <summary>
	/// TargetPrefabName and TargetBundlePath can be set, unlike ParamName and the base position and
	/// scale.
	/// </summary>
	public string TargetPrefabName 
	{ 
		get { return this.m_TargetPrefabName; }
		set { this.m_TargetPrefabName = value; }
	}
	
	/// <summary>
	/// 制作ツールの処理使用するアセットバンドルの名前
	/// [Exception] そのまま恒久的に使用する予定なのでpublicにしておくこと.
	/// </summary>
	[SerializeField]
	private string m_TargetBundlePath = string.Empty;	
	public string TargetBundlePath 
	{ 
		get { return this.m_TargetBundlePath; }
		set { this.m_TargetBundlePath = value; }
	}
	
	
	/// <summary>
	/// マスク済みののローカル座標
	/// </summary>
	[SerializeField]
	private Vector3 m_BaseLocalPos = Vector3.zero;
	public Vector3 BaseLocalPos { get { return this.m_BaseLocalPos; } }
	
	/// <summary>
	/// マスク済みのスケール
	/// </summary>
	[SerializeField]
	private Vector2 m_BaseLocalScale = Vector2.zero;
	public Vector2 BaseLocalScale { get { return this.m_BaseLocalScale; } }
	
	/// <summary>
	/// スクロールできる長さ.
	/// </summary>
	[SerializeField]
	private Vector2 m_ScrollLength = new Vector2(800, 900);
	/// <summary>
	/// Defaults to 800 by 900 unless the asset overrides it.
	/// </summary>
	public Vector2 ScrollLength 
	{ 
		get { return this.m_ScrollLength; } 
		set { this.m_ScrollLength = value; }
	}
	
	
	/// <summary>
	/// ピックするオブジェクトのリスト.
	/// </summary>
	[Serializable]
	public class PickObj
	{
		/// <summary>
		/// オブジェクト名
		/// </summary>
		[SerializeField]
		private string m_ObjName = string.Empty;
		public string Name { get { return this.m_ObjName; } set { this.m_ObjName = value; } }
		
		/// <summary>
		/// ローカル座標
		/// </summary>
		[SerializeField]
		private Vector3 m_Pos = Vector3.zero;
		public Vector3 Pos { get { return this.m_Pos; } set { this.m_Pos = value; } }
		
		/// <summary>
		/// 切り替え時間.
		/// </summary>
		[SerializeField]
		private float m_Time = 0.5f;
		/// <summary>
		/// With the defaults, an object switches over 0.5 s with linear easing and no delay.
		/// </summary>
		public float Time { get { return this.m_Time; } set { this.m_Time = value; } }
		
		/// <summary>
		/// 切り替えイージング.
		/// </summary>
		[SerializeField]
		private iTween.EaseType m_EaseType = iTween.EaseType.linear;
		public iTween.EaseType EaseType { get { return this.m_EaseType; } set { this.m_EaseType = value; } }
		
		/// <summary>
		/// 再生前にウエイトする秒数.
		/// </summary>
		[SerializeField]
		private float m_DelaySec = 0.0f;
		public float DelaySec { get { return this.m_DelaySec; } set { this.m_DelaySec = value; } }

		/// <summary>
		/// 表示タイプ.
		/// </summary>
		[SerializeField]
		private APPEAR_TYPE m_AppearType = APPEAR_TYPE.SCALE_UP;
		/// <summary>
		/// Defaults to SCALE_UP alone; use SCALE_UPnJUMP to get both effects.
		/// </summary>
		public APPEAR_TYPE AppearType { get { return this.m_AppearType; } set { this.m_AppearType = value; } }

		/// <summary>
		/// テクスチャ名.
		/// </summary>
		[SerializeField]
		private string m_TextureName = string.Empty;
		public string TextureName { get { return this.m_TextureName; } set { this.m_TextureName = value; } }

	} 


	/// <summary>
	/// パーツエレベータに付随するオブジェクト
	/// </summary>
	[SerializeField]
	private List<PickObj> m_ObjList = new List<PickObj>();	
	public List<PickObj> ObjList { get { return this.m_ObjList; } set { this.m_ObjList = value; } }

	/// <summary>
	/// 地球の初期回転率.
	/// </summary>
	[SerializeField]
	private Vector3 m_DefaultEarthRotate = Vector3.zero;
	/// <summary>
	/// Write-only: the serialized value cannot be read back through this class.
	/// </summary>
	public Vector3 DefaultEarthRotate { set { this.m_DefaultEarthRotate = value; } }

	/// <summary>
	/// A serializable pair of object name and local position; the parameterless constructor gives
	/// an empty name and a zero position.
	/// </summary>
	[Serializable]
	public class BalloonPos
	{
		public BalloonPos()
		{
			this.m_name = string.Empty;
			this.m_localpos = Vector3.zero;
		}
		public BalloonPos(string name, Vector3 pos)
		{
			this.m_name = name;
			this.m_localpos = pos;
		}
		public string m_name;
		public Vector3 m_localpos;
	}

	[SerializeField]
	private List<BalloonPos> m_BalloonPosList = new List<BalloonPos>();
	/// <summary>
	/// Assigning through the setter replaces the whole serialized list reference.
	/// </summary>
	public List<BalloonPos> BalloonPosList { get { return this.m_BalloonPosList; } set { this.m_BalloonPosList = value; } }
}
