/*
 * Stores per-level rod attack entries with effect level, attack count and radius, and returns the
 * first matching an ult level, or null.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RodSkillDatas : SkillDatas
{
    [SerializeField]
    List<RodSkillData> m_Skills;

    public override SkillData GetSkillData(ULT_LEVEL ultLevel)
    {
        return m_Skills.Where(c => c.SkillLevel == ultLevel).FirstOrDefault();
    }
}

[System.Serializable]
public class RodSkillData : AttackSkillData
{
    public int EffectLevel;
    public int AttackCount;
    public float AttackRadius;
}
