/*
 * Holds the buff skill entries and returns the first one whose SkillLevel matches, or null when
 * none does.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BuffSkillDatas : SkillDatas
{
	[SerializeField]
	private List<BuffSkillData> m_Skills;

	public override SkillData GetSkillData(ULT_LEVEL ultLevel)
	{
		return m_Skills.Where( c => c.SkillLevel == ultLevel).FirstOrDefault();
	}
}
