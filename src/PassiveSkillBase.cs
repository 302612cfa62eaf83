/*
 * Passive skills are components whose Apply changes a Player's stats or buffs. PassiveSkillUtils
 * can add a given skill type to the player and apply it at once. It can also group a skill list by
 * resolved type and fold attack and max HP percentages into plain integers without touching any
 * player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
///  ``ÌëüØÌñîon.
/// </summary>
public abstract class PassiveSkillBase : MonoBehaviour
{
    /// <summary>
    /// Applies the passive skill to the target.
    /// </summary>
    public abstract void Apply(Player target, float value);
}

/// <summary>
/// n.
/// </summary>
public static class PassiveSkillUtils
{
    public static bool ApplyPassiveSkill(Type passiveSkillType, Player target, float value)
    {
        // Any type that does not derive from PassiveSkillBase is rejected before AddComponent,
        // including PassiveSkillBase itself.
        if (passiveSkillType.IsSubclassOf(typeof(PassiveSkillBase)) == false)
        {
            return false;
        }

        // Each call adds a new component, so applying the same type twice stacks two components
        // and two applications.
        var passiveSkill = (PassiveSkillBase)target.gameObject.AddComponent(passiveSkillType);
        passiveSkill.Apply(target, value);
        return true;
    }

    /// <summary>
    /// üCÀìÅÍÈ¢àÌEUj[àÌÜÜZð³¹éC.
    /// </summary>
    /// <param name="skills">üÑàÌXgkì.</param>
    /// <param name="atk">ìÀICU .Åáå¢Í .</param>
    /// <param name="hp">ìÀI ñúe¦.</param>
    /// <param name="def">ìÀIhçÍ¶. </param>
    public static void ApplyPassiveSkill(List<SkillModel> skills, ref int atk, ref int hp, ref int def)
    {
        var passives = GetPassiveSkills(skills);

        // ÆÜÜ·³³¹é.

        // UÚA.
        foreach (var passiveType in passives.Keys)
        {
            var equipmentPassiveSkills = passives[passiveType];
            // The rates of all skills of one type are summed before scaling. Two +10 attack skills
            // give 120 percent once, not 110 percent twice, so 100 atk becomes 120 rather than
            // 121.
            float totalRate = 0;

            foreach (var passiveSkill in equipmentPassiveSkills)
            {
                // Only the attack and max HP types contribute a rate; other passive types are
                // grouped but change no value, and def is never changed.
                if (passiveType == typeof(AttackBuffPassiveSkill) || passiveType == typeof(MaxHPIncreasePassiveSkill))
                {
                    totalRate += passiveSkill.rate;
                }
            }

            if (passiveType == typeof(AttackBuffPassiveSkill))
            {
                var rate = (100 + 0 + totalRate) / 100;
                // Mathf.RoundToInt rounds halves to the even number: 3 atk with +50 gives 4.5,
                // which is stored as 4.
                atk = Mathf.RoundToInt(atk * rate);
            }
            else if (passiveType == typeof(MaxHPIncreasePassiveSkill))
            {
                var rate = (100 + 0 + totalRate) / 100;
                hp = Mathf.RoundToInt(hp * rate);
            }
        }
    }

    /// <summary>
    /// üèúÚXgð¾µÜ·D.
    /// </summary>
    /// <param name="skills">Sgù¶¬µÄ¨¢ÜD</param>
    public static Dictionary<Type, List<SkillModel>> GetPassiveSkills(List<SkillModel> skills)
    {
        var dict = new Dictionary<Type, List<SkillModel>>();

        if (skills == null)
        {
            // A null list gives an empty dictionary, so callers can iterate the result without a
            // null check.
            return dict; // AZT[³êÄ¢Ü¹ñB
        }

        foreach (var skill in skills)
        {
            // A name that resolves to no type is logged and skipped; a resolved type that is not a
            // passive skill is skipped without a log.
            var type = TypeHelper.GetType(skill.classname, false);
            if (type == null)
            {
                Debug.LogError("[PassiveSkillUtils] Unknown skill type. : " + skill.classname);
            }
            else if (type.IsSubclassOf(typeof(PassiveSkillBase)) == true)
            {
                if (dict.ContainsKey(type) == false)
                {
                    dict.Add(type, new List<SkillModel>());
                }

                dict[type].Add(skill);
            }
        }

        return dict;
    }
}
