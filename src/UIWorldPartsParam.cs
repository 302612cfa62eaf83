/*
 * Holds data for a world map screen. UIWorldPartsParam stores an ID, the names of the tab object,
 * asset bundle and background texture, the quest towns, and locator positions for NPC speech and
 * player characters. Each UIQuestTown carries a town ID, a lookup position, a texture name and
 * size, a default earth rotation, the UITownPartsParam asset for its parts, and int lists unlocked
 * with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWorldPartsParam : ScriptableObject
{
	/// <summary>
	/// 自分のユニークID
	/// </summary>
	[SerializeField]
	private int m_Id = -1;
	/// <summary>
	/// Stays -1 until the asset assigns an ID; only a getter is public.
	/// </summary>
	public int ID { get { return this.m_Id; } }


	/// <summary>
	/// パラム名
	/// [Description] 画面中央上部のタブを所持しているゲームオブジェクト名
	/// </summary>
	[SerializeField]
	private string m_ParamName = "World Param";
	public string ParamName { get { return this.m_ParamName; } }


	/// <summary>
	/// アセットバンドルパス名
	/// </summary>
	[SerializeField]
	private string m_AssetBundlePath = "warld/world_01";
	public string AssetBundlePath { get { return this.m_AssetBundlePath; } }


	/// <summary>
	/// 背景テクスチャ
	/// </summary>
	[SerializeField]
	private string m_BgTextureName = "01_world_bg";
	public string BgTextureName { get { return this.m_BgTextureName; } }


	/// <summary>
	/// 制作ツールの処理使用するクラス
	/// [Exception] 定義されていない.クエストタウンのパラメータクラス.
	/// </summary>
	[SerializeField]
	private List<UIQuestTown> m_TownList = new List<UIQuestTown>();
	/// <summary>
	/// Has a setter, so tools can replace the whole town list.
	/// </summary>
	public List<UIQuestTown> TownList
	{
		get { return this.m_TownList; }
		set { this.m_TownList = value; }
	}	


	/// <summary>
	/// NPCの発言吹き出しに使うローカル座標
	/// </summary>
	[SerializeField]
	private Vector3 m_FriendLocatorPos = Vector3.zero;
	public Vector3 FriendLocatorPos
	{
		get { return this.m_FriendLocatorPos; }
		set { this.m_FriendLocatorPos = value; }
	}

	/// <summary>
	/// プレイヤーキャラの基準ローカル座標
	/// </summary>
	[SerializeField]
	private Vector3 m_PlayerRootLocatorDef = Vector3.zero;
	public Vector3 PlayerRootLocatorDef
	{
		get { return this.m_PlayerRootLocatorDef; }
		set { this.m_PlayerRootLocatorDef = value; }
	}

	/// <summary>
	/// プレイヤーキャラのロケータリスト
	/// </summary>
	[SerializeField]
	private List<Vector3> m_PlayerRootLocatorList = new List<Vector3>();
	/// <summary>
	/// The list can be read and replaced; its Vector3 entries keep their serialized order.
	/// </summary>
	public List<Vector3> PlayerRootLocatorList
	{
		get { return this.m_PlayerRootLocatorList; }
		set { this.m_PlayerRootLocatorList = value; }
	}
}

/// <summary>
/// A plain serializable class: its public fields are serialized directly, and the private rotation
/// through SerializeField.
/// </summary>
[Serializable]
public class UIQuestTown
{
	/// <summary>
	/// クエストタウン固有のID
	/// </summary>
	public int m_Id;


	/// <summary>
	/// マスタ作成時検索用のローカル座標
	/// </summary>
	public Vector3 m_LocalPos;


	/// <summary>
	/// マスタ作成時検索用のテクスチャ名
	/// </summary>
	public string m_TextureName;


	/// <summary>
	/// マスタ作成時検索用のテクスチャサイズ
	/// </summary>
	public Vector2 m_SpriteSize;


	/// <summary>
	/// ワールドマップの初期回転
	/// </summary>
	[SerializeField]
	private Vector3 m_DefaultEarthRotate = Vector3.zero;
	/// <summary>
	/// Unlike UITownPartsParam.DefaultEarthRotate, this value can also be read.
	/// </summary>
	public Vector3 DefaultEarthRotate
	{
		get { return this.m_DefaultEarthRotate; }
		set { this.m_DefaultEarthRotate = value; }
	}

	// 表示するクエストタウンのパーツ制御クラス.
	public UITownPartsParam m_PartsParam;

	/// <summary>
	///　開放で配置するプレイヤーロケータ.
	/// </summary>
	public List<int> m_UnlockPlayerLocatorList = new List<int>();

	// 開放で出現する隠しルートのリスト.
	public List<int> m_UnlockHidenRootList = new List<int>();
}
