/// <summary>
/// Hands the chosen small mushrooms to the owner's explosion state component, then switches to that
/// state; setting them first means OnEnter already sees the list.
/// </summary>
public class MushroomExplosionAttackOperation : Operation
{
    public SmallMushroom[] SmallMushrooms;

    public override void Execute( Operator opr )
    {
        var mushroom =
            (( CharacterOperator )opr).Owner as Mushroom;
        var state =
            mushroom.GetComponent< MushroomExplosionAttackState >();
        state.SmallMushrooms = SmallMushrooms;
        
        mushroom.State.Change( Logic_Character_State.STATE.MUSHROOM_EXPLOSION_ATTACK );
    }
}
