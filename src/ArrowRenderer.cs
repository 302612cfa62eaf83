/*
 * Drives a bordered sprite's height as a power gauge and toggles the renderer's visibility.
 */
using UnityEngine;

public class ArrowRenderer : MonoBehaviour 
{
    [SerializeField] private GameObject slingArrow;

    [SerializeField] public static float MAX_LENGTH = 1000.0f;
    private float m_Height;
    
    public exSpriteBorder m_Border;

    public void Start()
    {
    }

    public float Power
    {
        set
        {
            // Power 0.5 stores a height of 250, and the getter then divides by MAX_LENGTH,
            // returning 0.25.
            m_Height = value * 500.0f;
            m_Border.height = m_Height;
            m_Border.Commit();
        }
        get
        {
            return m_Height / MAX_LENGTH;
        }
    }

    public float Length
    {
        get { return m_Height; }
        set
        {
            // Clamps to MAX_LENGTH but only stores the height; only the Power setter resizes the
            // border.
            if (value > MAX_LENGTH) value = MAX_LENGTH;
            m_Height = value;
        }
    }

    public bool Visible
    {
        get { return renderer.enabled; }
        set { renderer.enabled = value; }
    }
}
