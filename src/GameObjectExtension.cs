using UnityEngine;

/// <summary>
/// GameObject の拡張
/// </summary>
public static class GameObjectExtension
{
	/// <summary>
	/// 子供を含めてレイヤーを設定する
	/// </summary>
	public static void SetLayer(this GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) {
			child.gameObject.SetLayer(layer);
		}
	}

	public static void SetLayer(this GameObject go, LayerMaskDef layer)
	{
		go.SetLayer((int)layer);
	}

	/// <summary>
	/// layerName is a layer's name, as in LayerMask.NameToLayer.
	/// </summary>
	public static void SetLayer(this GameObject go, string layerName)
	{
		go.SetLayer(LayerMask.NameToLayer(layerName));
	}
}
