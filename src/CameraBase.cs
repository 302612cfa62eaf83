/*
 * Camera component that keeps a position, a look-at target and an up vector in serialized fields.
 * Each Update writes them to its transform through Reflect, so values given to Set or to the
 * properties show up on the next frame. Any direct change to the transform is overwritten every
 * frame. Update is virtual, so a derived camera can replace this per-frame step.
 */
using UnityEngine;

/// <summary>
/// カメラボース
/// </summary>
public class CameraBase : MonoBehaviour
{
    //----------field------------------
    [SerializeField]protected Vector3 m_Pos;//カメラの位置.
    [SerializeField] private Vector3 m_DeltaPosition = new Vector3(0, 5f, -10f);
    [SerializeField]protected Vector3 m_Tar = Vector3.forward;
    [SerializeField]protected Vector3 m_Up = Vector3.up;

    //----------function---------------

    /// <summary> 更新処理 </summary>
    public virtual void Update()
    {
        Reflect();
    }

    /// <summary>位置と注目点を反映する</summary>
    public void Reflect()
    {
        transform.position = m_Pos;
        // The rotation is set after the position so that it is computed from the new position
        // toward m_Tar, with m_Up as the up hint.
        transform.LookAt( m_Tar,m_Up);
    }

    public void Set(Vector3 pos, Vector3 tar, Vector3 up)
    {
        m_Pos = pos;
        m_Tar = tar;
        m_Up = up;
    }

    //-----property--------
    public Vector3 DeltaPosition {
        get { return this.m_DeltaPosition; }
        set { this.m_DeltaPosition = value; }
    }
    
    public Vector3 Pos {
        get { return this.m_Pos; }
        set { this.m_Pos = value; }
    }

    public Vector3 LookAt {
        get { return m_Tar; }
        set { this.m_Tar = value; }
    }

    public Vector3 Up { 
        get { return m_Up; }
        set { this.m_Up = value; }
    }
}
