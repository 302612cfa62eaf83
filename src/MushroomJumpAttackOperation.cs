/// <summary>
/// Stores the target on the owner's jump attack state, then changes into it, so the state has its
/// target when entered.
/// </summary>
public class MushroomJumpAttackOperation : Operation
{
    public CharacterBase Target;

    public override void Execute( Operator opr )
    {
        var mushroom =
            ( ( CharacterOperator )opr ).Owner as Mushroom;

        var state =
            mushroom.GetComponent< MushroomJumpAttackState >();
        {
            state.Target = Target;
        }

        mushroom.State.Change( Logic_Character_State.STATE.MUSHROOM_JUMP_ATTACK );
    }
}
