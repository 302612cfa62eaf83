/*
 * Serializable equipment data that stores a list of skill models. Assigning null through Skills
 * stores a new empty list instead of null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ïóÆi.
/// </summary>
[Serializable]
public class EquipmentParameter
{
    [SerializeField]
    private List<SkillModel> m_Skills = new List<SkillModel>();

    /// <summary>
    /// XLð¾µÜ·.
    /// </summary>
    /// <value>üæ·B<c>null</c>ÌCXîÍ·¬Å·C.</value>
    public List<SkillModel> Skills
    {
        get
        {
            return this.m_Skills;
        }
        set
        {
            this.m_Skills = value == null ? new List<SkillModel>() : value;
        }
    }
}
