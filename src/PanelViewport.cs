/*
 * Places this object from a viewport fraction: each axis runs 0 to 1 with 0.5 at the centre, on an
 * 800-unit-tall frame whose width follows the screen aspect. The existing z is kept.
 */
using UnityEngine;

/// <summary>
/// 画面内のY軸の割合で座標を調整する機能を持ったクラス
/// </summary>
public class PanelViewport : MonoBehaviour
{
	public Vector2 Viewport;
	
	/// <summary>
	/// 起動処理
	/// </summary>
	void Start()
	{
		SetViewport();
	}
	
	/// <summary>
	/// 位置を実画面のアスペクト比と基準アスペクト比の倍率を設定する
	/// </summary>
	public void SetViewport()
	{
		Vector3 trans = transform.localPosition;
		// For example, Viewport (1, 0.5) on a 480x800 screen gives x = 0.5*800*0.6 = 240 and y =
		// 0.
		transform.localPosition = new Vector3((Viewport.x - 0.5f) * 800f * Screen.width/Screen.height, (Viewport.y - 0.5f) * 800f, trans.z);
	}
	
	/// <summary>
	/// インスペクタ上で変更した際の更新処理
	/// </summary>
	void OnDrawGizmos()
	{
		if(!Application.isPlaying) {
			Vector3 trans = transform.localPosition;
			// In the editor outside play mode, the aspect is fixed at 480/800 instead of the
			// screen size.
			transform.localPosition = new Vector3((Viewport.x - 0.5f) * 800f * 480f/800f, (Viewport.y - 0.5f) * 800f, trans.z);
		}
	}

	/// <summary>
	/// リセット処理
	/// </summary>
	public void Reset()
	{
		SetViewport();
	}
}
