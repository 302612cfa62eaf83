/// <summary>
/// スリングスキル開始命令
/// </summary>
public class PlayerSlingSkillStartOperation : Operation
{
    public PLAYER_SKILL_MODE SkillMode;

    public override void Execute(Operator opr)
    {
        // Unlike the end operation, this needs a Player owner, or the cast throws.
        var player = (Player)((CharacterOperator)opr).Owner;
        player.ChangeSkillMode(SkillMode);
    }
}
