using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 実行時に作ったアトラスの情報
/// </summary>
public struct DynamicAtlasInfo
{
	// A value type, so an unknown atlas name gives an empty info whose material is null.
	public Material material;
	/// <summary>
	/// Key=テクスチャ名, Value=アトラス内のUV矩形
	/// </summary>
	public Dictionary<string, Rect> uvs;
}
