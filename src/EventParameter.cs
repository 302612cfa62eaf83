using UnityEngine;

/// <summary>
/// CxÉKvÈîïåð¶ÇNX.
/// </summary>
public class EventParameter : ScriptableObject
{

    /// <summary>
    /// JA.
    /// </summary>
    public enum EVENT_START_CAMERA_TYPE
    {
        // StartCameraA
        A,
        // StartCameraB
        B,
        // StartCameraC
        C,
    }

    /// <summary>
    /// JAiÔæŸp.
    /// </summary>
    [SerializeField]
    private EVENT_START_CAMERA_TYPE m_StartCameraType;


    /// <summary>
    /// JAiÔãô.
    /// </summary>
    public EVENT_START_CAMERA_TYPE StartCameraType
    {
        // Returns the camera type set in the inspector.
        get
        {
            return m_StartCameraType;
        }
    }
}
