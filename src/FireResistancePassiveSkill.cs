/// <summary>
/// Actmpbvubg.
/// </summary>
public class FireResistancePassiveSkill : PassiveSkillBase
{
    /// <summary>
    /// p.
    /// </summary>
    /// <param name="target">Î.</param>
    /// <param name="value">\l.</param>
    public override void Apply(Player target, float value)
    {
        // Added only once, so stacking this skill has no extra effect and value is ignored.
        if (target.GetComponent<FireResistance>() == false)
        {
            target.gameObject.AddComponent<FireResistance>();
        }
    }
}
