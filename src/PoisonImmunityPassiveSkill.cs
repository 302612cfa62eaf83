/// <summary>
/// ÇIºbVð³¢è¹ép.
/// </summary>
public class PoisonImmunityPassiveSkill : PassiveSkillBase
{

    /// <summary>
    /// p.
    /// </summary>
    /// <param name="target">Î.</param>
    /// <param name="value">\l.</param>
    public override void Apply(Player target, float value)
    {
        // If the target has no PoisonStatus, nothing is changed.
        var poisonComponent = target.ComponentCache.GetComponent<PoisonStatus>(false);
        if (poisonComponent)
        {
            poisonComponent.IsImmuneToPoison = true;
        }
    }
}
