/*
 * Writes the size chosen by the two-type size handler into an exSpriteBorder's width and height,
 * then commits the border.
 */
using UnityEngine;

/// <summary>
/// 縦と横でスプライトボーダー画像の座標とサイズを変更可能にする回転機能を持ったハンドラ
/// （拡大縮小がある画像に使う）
/// </summary>
public class TwoTypeBorderOrientationHandler : TwoTypeSizeAndPositionOrientationHandler
{
	#region Seriaized Field
	/// <summary>
	/// 被サイズ調節対象スプライト
	/// </summary>
	[SerializeField]
	private exSpriteBorder 	m_Border;
	#endregion

	protected override void SetSize(Vector2 size) {
		m_Border.width  = size.x;
		m_Border.height = size.y;
		m_Border.Commit();
	}
}
