using UnityEngine;

/// <summary>
/// 子供を含めた全スプライトに同じ色を設定する
/// </summary>
public class RecursivelyColorSetter : MonoBehaviour
{
	public void SetColor(Color color)
	{
		// Inactive children are coloured too, so they show the colour when they appear.
		foreach (exSprite sprite in GetComponentsInChildren<exSprite>(true)) {
			sprite.color = color;
			sprite.Commit();
		}
	}
}
