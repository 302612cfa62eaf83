/*
 * Positions this object per orientation from one of two position sets, Main or Second, chosen by
 * currentType. Positions are stored as Vector2 and applied only in OnChangedOrientation. Each is
 * used either as a point local to m_Root with a per-orientation z, or through
 * OrientationManager.CalcPosition keeping the current z. Awake snapshots the positions so that
 * ResetToInitialPosition can restore them.
 */
using UnityEngine;

/// <summary>
/// 縦と横で座標を切り替え可能にする回転機能を持ったハンドラ
/// </summary>
public class TwoTypePositionOrientationHandler : OrientationHandler
{
	public enum Type
	{
		Main,
		Second,
	}
	
	#region Seriaized Field
	/// <summary>
	/// Changing this redirects every position and size accessor, but the object does not move until
	/// the next orientation change.
	/// </summary>
	public Type currentType = Type.Main;
	/// <summary>
	/// ポジションの原点位置
	/// </summary>
	[SerializeField]
	private Transform	m_Root;
	/// <summary>
	/// ワールド座標で設定しているかのフラグ
	/// </summary>
	[SerializeField]
	private bool worldPosition;
	/// <summary>
	/// 横向きの時の位置
	/// </summary>
	[SerializeField]
	private Vector2	m_MainLandscapePosition;
	[SerializeField]
	private Vector2	m_SecondLandscapePosition;
	/// <summary>
	/// 縦向きの時の位置
	/// </summary>
	[SerializeField]
	private Vector2	m_MainPortraitPosition;
	[SerializeField]
	private Vector2	m_SecondPortraitPosition;
	/// <summary>
	/// 横向きの時のZ座標
	/// </summary>
	[SerializeField]
	private float	m_LandscapeZ;
	/// <summary>
	/// 縦向きの時のZ座標
	/// </summary>
	[SerializeField]
	private float	m_PortraitZ;
	#endregion

	private Vector2 m_InitLandscapePosition;
	private Vector2 m_InitPortraitPosition;

	/// <summary>
	/// 回転時にポジションを変更する
	/// </summary>
	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{
		Transform trans = transform;
		
		// When worldPosition is true, the Vector2 plus m_LandscapeZ or m_PortraitZ is treated as a
		// point local to m_Root and turned into world space.
		if ( worldPosition == true ) {
			if (o == OrientationManager.Orientation.LANDSCAPE) {
				trans.position = CalcPosition(new Vector3(landscapePosition.x, landscapePosition.y, m_LandscapeZ));
			} else {
				trans.position = CalcPosition(new Vector3(portraitPosition.x, portraitPosition.y, m_PortraitZ));
			}
		} else {
			if (o == OrientationManager.Orientation.LANDSCAPE) {
				// Otherwise the object keeps its current z.
				trans.position = OrientationManager.CalcPosition(m_Root, landscapePosition, trans.position.z);
			} else {
				trans.position = OrientationManager.CalcPosition(m_Root, portraitPosition, trans.position.z);
			}
		}
	}

	public void Awake() {
		// Stores the positions of whichever type is current at Awake.
		m_InitLandscapePosition = landscapePosition;
		m_InitPortraitPosition = portraitPosition;
	}

	public void ResetToInitialPosition() {
		// Writes them into the type that is current now, which may not be the type they were read
		// from.
		landscapePosition = m_InitLandscapePosition;
		portraitPosition = m_InitPortraitPosition;
	}

	/// <summary>
	/// The argument order is portrait then landscape; the values are only stored until the next
	/// orientation change.
	/// </summary>
	public void SetPosition(Vector2 portrait, Vector2 landscape) {
		landscapePosition = landscape;
		portraitPosition = portrait;
	}
	
	private Vector3 CalcPosition(Vector3 pos) {
		// Without a root, the object is placed at the world origin.
		if (m_Root == null) {
			return Vector3.zero;
		}
		return m_Root.TransformPoint(pos);
	}

	public Vector2 GetLandscapePosition() {
		return landscapePosition;
	}

	public Vector2 GetPortraitPosition() {
		return portraitPosition;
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
	public OrientationHandler ParentHandler {
		set {
			parentHandler = value;
		}
		get {
			return parentHandler;
		}
	}
	/// <summary>
	/// Reads and writes go to the Main or Second field according to currentType; portraitPosition
	/// works the same way.
	/// </summary>
	public Vector2	landscapePosition {
		get {
			if (currentType == Type.Main) {
				return m_MainLandscapePosition;
			} else {
				return m_SecondLandscapePosition;
			}
		}
		set {
			if (currentType == Type.Main) {
				m_MainLandscapePosition = value;
			} else {
				m_SecondLandscapePosition = value;				
			}
		}
	}
	public Vector2	portraitPosition {
		get {
			if (currentType == Type.Main) {
				return m_MainPortraitPosition;
			} else {
				return m_SecondPortraitPosition;
			}
		}
		set {
			if (currentType == Type.Main) {
				m_MainPortraitPosition = value;
			} else {
				m_SecondPortraitPosition = value;				
			}
		}
	}
	public float LandscapeZ {
		set {
			m_LandscapeZ = value;
		}
		get {
			return m_LandscapeZ;
		}
	}
	public float PortraitZ {
		set {
			m_PortraitZ = value;
		}
		get {
			return m_PortraitZ;
		}
	}
	#endregion
}
