/*
 * Abstract asset base for skill data: it serializes the ult type and a class name, subclasses
 * supply the per-level lookup, and Skills returns null unless overridden.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SkillDatas : ScriptableObject
{
    [SerializeField]
    ULT_TYPE m_UltType;

    [SerializeField]
    protected string m_ClassName;

    public abstract SkillData GetSkillData(ULT_LEVEL ultLevel);

    public ULT_TYPE UltTYpe
    {
        get { return m_UltType; }
    }
    public virtual List<SkillData> Skills
    {
        get { return null; }
    }
    public string ClassName
    {
        get { return m_ClassName; }
    }
}
