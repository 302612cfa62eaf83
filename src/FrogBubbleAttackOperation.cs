/// <summary>
/// Stores the seed on FrogBubbleAttackState and then switches to FROG_BUBBLE_ATTACK, so the scatter
/// that state starts uses this seed.
/// </summary>
public class FrogBubbleAttackOperation : Operation
{
    public int RandomSeed;

    public override void Execute(Operator opr)
    {
        var owner = (Frog)((CharacterOperator)opr).Owner;
        var state = owner.GetComponent<FrogBubbleAttackState>();
        state.RandomSeed = this.RandomSeed;
        owner.State.Change(Logic_Character_State.STATE.FROG_BUBBLE_ATTACK);
    }
}
