/*
 * Serialized data holding head and body bone names, returned as the stored arrays themselves.
 */
using UnityEngine;

public class CharacterBoneInfo : DataClassBase
{
    [SerializeField]
    private string[] m_HeadBoneNames;

    [SerializeField]
    private string[] m_BodyBoneNames;

    public string[] HeadBoneNames { get { return m_HeadBoneNames; } }
    public string[] BodyBoneNames { get { return m_BodyBoneNames; } }
}
