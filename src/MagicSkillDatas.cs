/*
 * Stores the magic skill's per-level entries in a serialized list and returns the first whose
 * level matches an ult level, or null.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MagicSkillDatas : SkillDatas
{
    [SerializeField]
    List<MagicSkillData> m_Skills;

    public override SkillData GetSkillData(ULT_LEVEL ultLevel)
    {
        return m_Skills.Where(c => c.SkillLevel == ultLevel).FirstOrDefault();
    }
}

[System.Serializable]
public class MagicSkillData : AttackSkillData
{
    public int EffectLevel;
}
