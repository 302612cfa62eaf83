/*
 * Scrolls the texture of the object's shared material each frame, advancing U and V offsets by
 * their speeds in UV units per second.
 */
using UnityEngine;

public class UVScroll : MonoBehaviour
{
    // Offset
    private float m_OfsU;
    private float m_OfsV;

    // UV Scroll speed
    public float m_SpdU;
    public float m_SpdV;

    void Update()
    {
        // delta time
        m_OfsU += m_SpdU * Time.deltaTime;
        // Wraps the offset once it passes 1, e.g. 1.2 becomes 0.2; negative speeds are not
        // wrapped.
        if(m_OfsU > 1)
        {
            m_OfsU -= 1;
        }

        m_OfsV += m_SpdV * Time.deltaTime;
        if (m_OfsV > 1)
        {
            m_OfsV -= 1;
        }

        // offset assigned to sharedMaterial.mainTextureOffset.
        this.gameObject.renderer.sharedMaterial.mainTextureOffset = new Vector2( m_OfsU, m_OfsV );
    }
}
