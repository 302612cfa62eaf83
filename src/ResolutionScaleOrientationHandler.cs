/*
 * On orientation change, scales this object uniformly in x and y by the screen aspect divided by a
 * base aspect for that orientation, clamped to per-orientation limits. The scale goes to
 * localScale, or, when m_IsLocal is false, it is applied as a world-space scale. GetAspect and
 * CalcPosition turn viewport fractions into points on the GUI camera's orthographic frame, using
 * the same base sizes.
 */
using UnityEngine;

public class ResolutionScaleOrientationHandler : OrientationHandler
{
	#region	Seriaized Field

	[SerializeField]
	private Transform m_Root;	// 基準座標系
	[SerializeField]
	private Vector2	m_BaseScreenSizePortrait	= new Vector2(450f, 800f);
	[SerializeField]
	private Vector2	m_BaseScreenSizeLandscape	= new Vector2(800f, 450f);
	[SerializeField]
	private float	m_PortraitScaleMin			= 1f;
	[SerializeField]
	private float	m_PortraitScaleMax			= 1f;
	[SerializeField]
	private float	m_LandscapeScaleMin			= 0.2f;
	[SerializeField]
	private float	m_LandscapeScaleMax			= 1f;
	[SerializeField]
	private bool	m_IsLocal					= true;

	#endregion

	/// <summary>
	/// 回転メソッド
	/// </summary>
	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{
		Transform trans = transform;
		float scale = 1f;

		if (m_IsLocal) {
			if (o == OrientationManager.Orientation.LANDSCAPE) {
				scale = GetScale(m_BaseScreenSizeLandscape, m_LandscapeScaleMin, m_LandscapeScaleMax);
			} else {
				scale = GetScale(m_BaseScreenSizePortrait, m_PortraitScaleMin, m_PortraitScaleMax);
			}

			trans.localScale = new Vector3(scale, scale, 1f);
		} else {
			if (o == OrientationManager.Orientation.LANDSCAPE) {
				scale = GetScale(m_BaseScreenSizeLandscape, m_LandscapeScaleMin, m_LandscapeScaleMax);
			} else {
				scale = GetScale(m_BaseScreenSizePortrait, m_PortraitScaleMin, m_PortraitScaleMax);
			}

			Transform parent = trans.parent;
			// Unparenting makes localScale equal the world scale, and assigning the parent back
			// through the property keeps the world transform, so the world scale ends at (scale,
			// scale, 1).
			trans.parent = null;
			trans.localScale = new Vector3(scale, scale, 1f);
			trans.parent = parent;
		}

		
	}
	/// <summary>
	/// 倍率算出
	/// </summary>
	public float GetScale(Vector2 baseScreen, float min, float max)
	{
		float scale = 1f;

		// 基準解像度の比率算出
		scale = ((float)Screen.width/(float)Screen.height) / ((baseScreen.x) / (baseScreen.y));

		// With a 1024x768 landscape screen against base 800x450, 1.333/1.778 = 0.75, which is
		// inside 0.2..1 and kept. A 768x1024 portrait screen gives 0.75/0.5625 = 1.33, clamped to
		// the portrait max of 1.
		if (scale < min) {
			scale = min;
		} else if (scale > max) {
			scale = max;
		}
		return scale;
	}

	/// <summary>
	/// 正しいアスペクト比を取得する。
	/// </summary>
	public float GetAspect()
	{
		// 実画面のアスペクト比を取得
		float shaspect = (float)Screen.width/(float)Screen.height;
		// Returns the wider of the screen aspect and the base aspect for landscape screens, and
		// the narrower one for portrait screens. An exactly square screen takes the portrait
		// branch.
		float scaleX = 1f;

		// 横長画面
		if (shaspect > 1f) {
			scaleX = m_BaseScreenSizeLandscape.x/m_BaseScreenSizeLandscape.y;
			if (scaleX > shaspect) { // 基準画面と比べて実画面のアスペクト比が高い場合
				return scaleX;
			}
		} else {
			scaleX = m_BaseScreenSizePortrait.x/m_BaseScreenSizePortrait.y;
			if (scaleX < shaspect) { // 基準画面と比べて実画面のアスペクト比が高い場合
				return scaleX;
			}
		}
		return shaspect;
	}

	/// <summary>
	/// 画面の端からの割合で位置を算出する。
	/// </summary>
	public Vector3 CalcPosition(Transform viewRoot, Vector3 viewportPoint, float zPosition)
	{
		// 400 is the orthographic size used when GUIManager or its GUI camera is not available.
		float cameraSize	= 400F;
		if (GUIManager.I != null && GUIManager.I.GUICamera != null) {
			cameraSize = GUIManager.I.GUICamera.orthographicSize;
		}

		// 実画面のアスペクト比を取得
		float aspect = (float)Screen.width/(float)Screen.height;

		// 正しいアスペクトを取得する
		float scaleX = GetAspect();

		// 実画面から見た基準解像度カメラで写しうる倍率を求める
		scaleX = scaleX / aspect;

		// scaleX is now the corrected aspect over the screen aspect; only the portrait orientation
		// clamps it, using the portrait scale limits.
		if (m_CurrentOrientation == OrientationManager.Orientation.LANDSCAPE) {
		} else {
			scaleX = Mathf.Clamp(scaleX, PortraitScaleMin, PortraitScaleMax);
		}

		// For a landscape 1024x768 screen with size 400, GetAspect is 1.778 and scaleX is 1.333,
		// so viewport (1, 1) gives x = 0.5*800*1.778 ≈ 711 and y = 0.5*800*1.333 ≈ 533.
		Vector3 pos = new Vector3((viewportPoint.x - 0.5f) * cameraSize * 2f * GetAspect(), (viewportPoint.y - 0.5f) * cameraSize * 2f * scaleX, 0f);
		
		if(viewRoot) {
			pos = viewRoot.TransformPoint(pos);
		}

		// z is replaced by zPosition after any viewRoot transform.
		return new Vector3(pos.x, pos.y, zPosition);
	}

	#region Getter Setter
	public Transform Root {
		get {
			return m_Root;
		}
		set {
			m_Root = value;
		}
	}
	/// <summary>
	/// Exposes the base class's parentHandler field.
	/// </summary>
	public OrientationHandler ParentHandler {
		set {
			parentHandler = value;
		}
		get {
			return parentHandler;
		}
	}
	public float	PortraitScaleMin {
		set {
			m_PortraitScaleMin = value;
		}
		get {
			return m_PortraitScaleMin;
		}
	}
	public float	PortraitScaleMax {
		set {
			m_PortraitScaleMax = value;
		}
		get {
			return m_PortraitScaleMax;
		}
	}	
	public float	LandscapeScaleMin {
		set {
			m_LandscapeScaleMin = value;
		}
		get {
			return m_LandscapeScaleMin;
		}
	}
	public float	LandscapeScaleMax {
		set {
			m_LandscapeScaleMax = value;
		}
		get {
			return m_LandscapeScaleMax;
		}
	}
	#endregion
}
