using UnityEngine;

/// <summary>
/// 画面の向きに合わせてレイアウトを変えるハンドラの基底
/// </summary>
public abstract class OrientationHandler : MonoBehaviour
{
	// While enabled it follows OrientationManager; subscribing lays it out at once for the current
	// orientation.
	/// <summary>
	/// A handler whose layout this one reads; it is laid out first for a new orientation.
	/// </summary>
	[SerializeField]
	protected OrientationHandler parentHandler;

	protected OrientationManager.Orientation m_CurrentOrientation = OrientationManager.Orientation.UNKNOWN;

	private bool m_Initialized;

	/// <summary>
	/// 向きが変わった時に呼ばれる
	/// </summary>
	protected virtual void OnChangedOrientation(OrientationManager.Orientation o)
	{
	}

	/// <summary>
	/// Called once, before the first layout.
	/// </summary>
	protected virtual void Initialize()
	{
	}

	/// <summary>
	/// 現在の向きで再配置する
	/// </summary>
	public void Reposition()
	{
		ChangeOrientation(Singleton<OrientationManager>.I.CurrentMode);
	}

	void OnEnable()
	{
		if (m_Initialized == false) {
			m_Initialized = true;
			Initialize();
		}
		Singleton<OrientationManager>.I.OnChangedOrientation += ChangeOrientation;
	}

	void OnDisable()
	{
		// The manager may already be gone when the scene is torn down.
		OrientationManager manager = Singleton<OrientationManager>.I;
		if (manager != null) {
			manager.OnChangedOrientation -= ChangeOrientation;
		}
	}

	private void ChangeOrientation(OrientationManager.Orientation o)
	{
		if (parentHandler != null && parentHandler.m_CurrentOrientation != o) {
			parentHandler.ChangeOrientation(o);
		}
		m_CurrentOrientation = o;
		OnChangedOrientation(o);
	}
}
