/*
 * Singleton camera component that keeps a serialized offset; GetSnapShot assigns a fixed culling
 * mask to the component's camera.
 */
using UnityEngine;

public class ThumbnailCamera : Singleton<ThumbnailCamera>
{
    [SerializeField] protected Vector3 m_Offset;

    protected override void Initialize()
    {
    }

    public void GetSnapShot(Transform target, int Size, Vector3 offset, LayerMask layer)
    {
        this.camera.cullingMask = 11;
        
    }
    [SerializeField]
    public Vector3 Offset
    {
        get
        {
            return m_Offset;
        }
        set
        {
            m_Offset = value;
        }
    }
}
