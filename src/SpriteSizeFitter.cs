/*
 * Fits a sprite to the exSpriteBorder found on the parent handler. The sprite's width, and its
 * height unless m_FreezeY is set, become the border's size minus margin; for example, border width
 * 300 with margin.x 20 gives 280. Unless m_FreezePosition is set, the sprite is then moved to the
 * border's position, adjusted by the anchor.
 */
using UnityEngine;

/// <summary>
/// ハンドラーへバインドしたスプライトのサイズを圧縮する機能を持つ
/// </summary>
public class SpriteSizeFitter : OrientationHandler
{
	#region Seriaized Field
	/// <summary>
	/// 被サイズ調節対象スプライト
	/// </summary>
	[SerializeField]
	private exSpriteBase 	m_Sprite;
	/// <summary>
	/// Y軸を固定するか
	/// </summary>
	[SerializeField]
	private bool			m_FreezeY;
	/// <summary>
	/// 親のサイズからの差
	/// </summary>
	[SerializeField]
	private Vector2			margin;
	/// <summary>
	/// 案カー地点
	/// </summary>
	[SerializeField]
	private exPlane.Anchor 	anchor;
	/// <summary>
	/// 位置は固定するか
	/// </summary>
	[SerializeField]
	private	bool			m_FreezePosition;
	#endregion

	/// <summary>
	/// 左右切り替え可能な画像の座標を切り替える
	/// </summary>
	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{
		// Requires parentHandler to be set and to carry an exSpriteBorder.
		exSpriteBorder border = parentHandler.GetComponent<exSpriteBorder>();
		if(m_Sprite is exSprite) {
			exSprite sprite	= m_Sprite as exSprite;
			sprite.width	= border.width - margin.x;

			if(m_FreezeY == false) {
				sprite.height	= border.height - margin.y;
			}
		} else
		if(m_Sprite is exSpriteBorder) {
			exSpriteBorder border_ = m_Sprite as exSpriteBorder;
			border_.width	= border.width - margin.x;

			if(m_FreezeY == false) {
				border_.height	= border.height - margin.y;
			}
		}
				
		// Sprites that are neither exSprite nor exSpriteBorder are not resized, but they are still
		// positioned and committed.
		if (m_FreezePosition == false) {
			// The size passed is the border's size multiplied by its scale.
			SetPosition(border.transform.position, new Vector2(border.width * border.scale.x, border.height * border.scale.y));
		}
		m_Sprite.Commit();
	}

	private void SetPosition(Vector3 basePos, Vector2 size)
	{
		Transform trans		= m_Sprite.transform;
		Vector3	  pos		= basePos;

		// MiddleCenter keeps the border's position. BottomCenter moves it down by half the scaled
		// height, so height 100 at scale 2 moves it 100 down. Other anchors keep it.
		switch ( anchor ) {
		case exPlane.Anchor.MiddleCenter:
			break;
		case exPlane.Anchor.BottomCenter:
			pos.y -= size.y * 0.5f;
			break;
		}
		// The z value stays the sprite's own.
		pos.z		= trans.position.z;
		trans.position = pos;
	}

}
