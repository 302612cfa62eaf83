using UnityEngine;

/// <summary>
/// XÌê¬Ì®P.
/// </summary>
public class WorkingLocation : ScriptableObject
{
    /// <summary>
    /// MAP.
    /// </summary>
    public MAP Map;

    /// <summary>
    /// Positions within the map given by Map.
    /// </summary>
    public Vector3[] Locations;
}
