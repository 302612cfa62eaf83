/// <summary>
/// スリングスキル終了命令
/// </summary>
public class PlayerSlingSkillEndOperation : Operation
{
    public bool IsAllSlingSkill;

    public override void Execute(Operator opr)
    {
        var owner = ((CharacterOperator)opr).Owner;
        // Any owning character works, not only a Player; the flag only picks which end state its
        // state machine enters.
        owner.State.Change(IsAllSlingSkill ? Logic_Character_State.STATE.ALL_SLING_SKILL_END : Logic_Character_State.STATE.SLING_SKILL_END);
    }
}
