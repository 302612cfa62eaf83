using UnityEngine;

/**
 * @file ConnectingAnimationController.cs
 */

/// <summary>
/// ネットワーク通信アニメーションのコントローラクラス.
/// </summary>
public class ConnectingAnimationController : MonoBehaviour {
	/// <summary>
	/// 背景押さえバリア
	/// </summary>
	[SerializeField]
	private BoxCollider m_BgMaskCollider = null;
	/// <summary>
	/// アニメーションコンポーネント
	/// </summary>
	private exSpriteAnimation m_Animation = null;
    
	/// <summary>
	/// Caches the animation once and starts with the background barrier off, on the GUIOverClip
	/// layer.
	/// </summary>
	private void Awake(){
		m_Animation = GetComponent<exSpriteAnimation>();
		EnableBgMaskCollider(false,LayerMaskDef.GUIOverClip);
	}

	/// <summary>
	/// アニメーションを開始する。
	/// </summary>
	public void Play(Camera render_camera = null){
		gameObject.SetActive(true);

		//レンダーカメラ更新
		if(null != render_camera)
		{
			// The camera is only reassigned when one is given and an exSprite sits on this object;
			// otherwise the current render camera stays.
			exSprite sprite = GetComponent<exSprite>();
			if(null != sprite)
			{
				sprite.renderCamera = render_camera;
			}
		}

		if(null != m_Animation){
			//再生中はアニメーションをやり直さない
			if (m_Animation.IsPlaying(string.Empty)) {
				// A second Play while already playing keeps the current frame, so repeated
				// connecting requests don't restart the loop.
				return;
			}

			m_Animation.Play(m_Animation.defaultAnimation.name);
		}
	}

	/// <summary>
	/// アニメーションを停止する
	/// </summary>
	public void Stop(){
		if( null != m_Animation ){
			// The animation is stopped before deactivating, so the next Play starts from the
			// default clip.
			m_Animation.Stop();
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 背景押さえバリア
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableBgMaskCollider(bool enable,LayerMaskDef layer){
		// With no barrier assigned, both the layer change and the enable flag are skipped.
		if (null != m_BgMaskCollider) {
			m_BgMaskCollider.gameObject.SetLayer(layer);
			m_BgMaskCollider.enabled = enable;
		}
	}
}
