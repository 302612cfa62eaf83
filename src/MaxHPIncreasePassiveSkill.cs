using UnityEngine;

/// <summary>
/// ÅåAbvÌpbVu.
/// </summary>
public class MaxHPIncreasePassiveSkill : PassiveSkillBase
{
    /// <summary>
    /// p.
    /// </summary>
    /// <param name="target">Î.</param>
    /// <param name="value">\l(vZÅÍÈ­A {1).</param>
    public override void Apply(Player target, float value)
    {
        // The value is a percentage, so 20 gives 1.2, and 100 MaxHP becomes 120.
        var rate = (100 + 0 + value) / 100;
        target.Status.MaxHP = Mathf.RoundToInt(target.Status.MaxHP * rate);
        // HP is scaled by the same rate, so the HP ratio is kept apart from rounding.
        target.Status.HP = Mathf.RoundToInt(target.Status.HP * rate);
    }
}
