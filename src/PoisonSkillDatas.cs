/*
 * Stores per-level poison entries, each a percent damage and a turn count, and returns the first
 * matching an ult level, or null.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PoisonSkillDatas : SkillDatas
{
    [SerializeField]
    List<PoisonSkillData> m_Skills;

    public override SkillData GetSkillData(ULT_LEVEL ultLevel)
    {
        return m_Skills.Where(c => c.SkillLevel == ultLevel).FirstOrDefault();
    }
}

[System.Serializable]
public class PoisonSkillData : SkillData
{
    public float PercentDamage;
    public int Turns;
}
