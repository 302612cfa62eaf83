
/// <summary>
/// ®xAbvÌpbVu.
/// </summary>
public class MoveBuffPassiveSkill : PassiveSkillBase
{
    /// <summary>
    /// p.
    /// </summary>
    /// <param name="target">Î.</param>
    /// <param name="value">\l(vZÅÍÈ­A {1).</param>
    public override void Apply(Player target, float value)
    {
        // Adds the move buff the same way as the attack buff.
        var buff = new Buff(value, 1, true);
        target.Buff.AddBuff(BUFF_TYPE.MOVE, buff);
    }
}
