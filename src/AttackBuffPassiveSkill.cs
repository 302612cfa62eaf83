
/// <summary>
/// UÚAbvÌpbVu.
/// </summary>
public class AttackBuffPassiveSkill : PassiveSkillBase
{
    /// <summary>
    /// p.
    /// </summary>
    /// <param name="target">Î.</param>
    /// <param name="value">\l(vZÅÍÈ­A {1).</param>
    public override void Apply(Player target, float value)
    {
        // The value is passed straight to Buff, and the meaning of 1 and true is set by Buff.
        var buff = new Buff(value, 1, true);
        target.Buff.AddBuff(BUFF_TYPE.ATTACK, buff);
    }
}
