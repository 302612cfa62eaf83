/// <summary>
/// 協力ポイント加算命令
/// </summary>
public class PlayerAddCoopPointsOperation : Operation
{
    public float CoopPoints;

    public override void Execute(Operator opr)
    {
        // The cast throws unless the operator is a CharacterOperator whose owner is a Player.
        var player = (Player)((CharacterOperator)opr).Owner;
        AllSlingSkillManager.I.AddCoopPoints(player, CoopPoints);
    }
}
