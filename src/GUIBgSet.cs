/*
 * Serializable record pairing a name with a size vector.
 */
using UnityEngine;

[System.Serializable]
public class GUIBgSet
{
    public string   name;
    public Vector3  size;
}
