/// <summary>
/// スキルポイント加算命令
/// </summary>
public class PlayerAddSkillPointsOperation : Operation
{
    public float SkillPoints;

    public override void Execute(Operator opr)
    {
        // Only a CharacterOperator owned by a Player fits here; any other owner makes a cast
        // throw.
        var player = (Player)((CharacterOperator)opr).Owner;
        player.Status.AddSkillPoint(SkillPoints);
    }
}
