/*
 * Stores per-level shield entries, which add no fields to SkillData, and returns the first
 * matching an ult level, or null.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ShieldSkillDatas : SkillDatas
{
    [SerializeField]
    List<ShieldSkillData> m_Skills;

    public override SkillData GetSkillData(ULT_LEVEL ultLevel)
    {
        return m_Skills.Where(c => c.SkillLevel == ultLevel).FirstOrDefault();
    }
}

[System.Serializable]
public class ShieldSkillData : SkillData
{
}
