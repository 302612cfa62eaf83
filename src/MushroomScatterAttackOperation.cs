/// <summary>
/// Gives the scatter component the AI's random seed before entering the scatter attack state, so
/// the seed is in place when sprinkling starts.
/// </summary>
public class MushroomScatterAttackOperation : Operation
{
    public int RandomSeed;

    public override void Execute( Operator opr )
    {
        var mushroom =
            (( CharacterOperator )opr).Owner as Mushroom;
        mushroom.SmallMushroomScatter.RandomSeed = RandomSeed;

        mushroom.State.Change( Logic_Character_State.STATE.MUSHROOM_SCATTER_ATTACK );
    }
}
