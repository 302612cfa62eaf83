/*
 * Lets a 2D panel be dragged by deltas, and can keep it inside limits worked out from the panel
 * size and the GUI camera's view. Reset measures those limits and records the start position. Drag
 * and MoveAuto both pass positions through ClampPosition, which adds a per-orientation offset.
 * While a MoveAuto tween runs, m_IsMoving makes Drag ignore input, and OrinetationChange
 * recomputes the limits for the new camera aspect before tweening home.
 */
using UnityEngine;


[RequireComponent(typeof(BoxCollider))]
public class EX2D_Draggable : MonoBehaviour
{
    #region regionname

    public bool IsCameraClamp;
    /// <summary>
    /// Zero means Reset fills it from the BoxCollider's bounds, dropping z.
    /// </summary>
    public Vector2 ObjectSize;
    [SerializeField]
    bool m_IsLockP2L = true;
    [SerializeField]
    Vector3 m_OffsetPortlait;
    [SerializeField]
    Vector3 m_OffsetLandscape;

    #endregion
    #region public

    public Vector3 OffsetPortlait {
        get {
            return m_OffsetPortlait;
        } set {
            m_OffsetPortlait = value;
        }
    }

    public Vector3 OffsetLandscape {
        get {
            return m_OffsetLandscape;
        } set {
            m_OffsetLandscape = value;
        }
    }

    #endregion

    #region MonoBehaviorMethod

    void Start() {
        this.Reset();
    }

    #endregion

    #region PublicMethod

    public void Reset() {
        if (this.ObjectSize == Vector2.zero) {
            this.ObjectSize = this.collider.bounds.size;
        }

        // Overwrites the start position with wherever the panel is now, which is why
        // OrinetationChange saves and restores it around this call.
        this.m_InitPosition = transform.localPosition;

        float camera_height = Singleton<GUIManager>.I.GUICamera.orthographicSize * 2.0f;
        float camera_width  = camera_height * Singleton<GUIManager>.I.GUICamera.aspect;
        Vector2 camera_size = new Vector2(camera_width, camera_height);

        // Half the amount the panel exceeds the view on each axis. A 1000x800 panel under a
        // 640x960 view (orthographic size 480, aspect 0.667) gives (180, -80); z becomes 0.
        this.m_RangeSize = this.ObjectSize - camera_size;
        this.m_RangeSize *= 0.5f;
    }

    public void OrinetationChange(OrientationManager.Orientation orientation) {
        Vector3 init_position = this.m_InitPosition;
        this.Reset();
        this.m_InitPosition = init_position;

        if (Application.isPlaying) {
            // Time 0 snaps the panel back to its start position.
            this.MoveAuto( m_InitPosition, 0, iTween.EaseType.linear);
        }
    }

    public void Drag(Vector3 deltaPosition) {
        if (this.m_IsMoving) {
            return;
        }

        // ロックしている場合、横方向にスライドさせない
        if (this.m_IsLockP2L) {
            if (Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.LANDSCAPE) {
                deltaPosition.x = 0.0f;
            }else if (Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT) {
                deltaPosition.y = 0.0f;
            }
        }
        
        Vector3   temp =  transform.localPosition + deltaPosition;
        if (this.IsCameraClamp) {
            temp = this.ClampPosition(temp);
        }
        transform.localPosition = temp;
    }

    #endregion

    #region PrivateMethod

    Vector3 ClampPosition(Vector3 p) {
        Vector3 offset = Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT ? m_OffsetPortlait : m_OffsetLandscape;
        p.x = Mathf.Clamp(p.x, (m_RangeSize.x + offset.x) * -1, m_RangeSize.x +  offset.x);
        // The lower bound adds offset.y back, so it works out to -m_RangeSize.y. With a range y of
        // 100 and an offset y of 20, y stays within -100 to 120.
        p.y = Mathf.Clamp(p.y, (m_RangeSize.y + offset.y) * -1 + offset.y, m_RangeSize.y + offset.y);
        // Depth always comes from the offset, not from the incoming position.
        p.z = offset.z;

        return p;
    }

    public void MoveAuto(Vector3 target, float time = 0.5f, iTween.EaseType easeType = iTween.EaseType.linear) {
        target = ClampPosition(target);
        this.m_IsMoving = true;
        // m_IsMoving is cleared only in oncomplete, so Drag stays disabled until the tween
        // finishes.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", transform.localPosition, "time", time, "to", target, "easetype", easeType, "onupdate", (System.Action<Vector3>) (p => {
            transform.localPosition = p;
        }), "oncomplete", (System.Action<Vector3>) (p => {
            this.m_IsMoving = false;
        })));
    }

    #endregion

    #region ValueHolding

    Vector3 m_InitPosition;
    Vector3 m_RangeSize;
    bool    m_IsMoving = false;
    
    #endregion
}
