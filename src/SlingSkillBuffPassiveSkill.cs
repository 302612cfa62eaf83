
/// <summary>
/// XOX^[VÌAbvÌpbVu.
/// </summary>
public class SlingSkillBuffPassiveSkill : PassiveSkillBase
{
    /// <summary>
    /// p.
    /// </summary>
    /// <param name="target">Î.</param>
    /// <param name="value">\l(vZÅÍÈ­A {1).</param>
    public override void Apply(Player target, float value)
    {
        // Adds the sling skill buff the same way as the attack buff.
        var buff = new Buff(value, 1, true);
        target.Buff.AddBuff(BUFF_TYPE.SLING_SKILL, buff);
    }
}
