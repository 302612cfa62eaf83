/*
 * Applies the computed size to an exSprite, as width and height when it uses a custom size and as
 * its scale otherwise, then commits it.
 */
using UnityEngine;

/// <summary>
/// スプライト向けハンドラ
/// </summary>
public class SpriteOrientationHandler : SizeAndPositionOrientationHandler
{
	// スプライト
	[SerializeField]
	private exSprite	m_Sprite;

	protected override	void SetSize(Vector2 size)
	{
		if (m_Sprite != null) {
			if (m_Sprite.customSize == true) {
				m_Sprite.width  = size.x;
				m_Sprite.height = size.y;
			} else {
				m_Sprite.scale = size;
			}
			m_Sprite.Commit();
		}
	}
}
