/// <summary>
/// Entering immediately returns the character to WAIT and finishes its turn.
/// </summary>
public class State_Character_EatenByMonster : State<CharacterBase>
{
	public override void OnEnter()
	{
		Owner.State.Change(Logic_Character_State.STATE.WAIT);
		Owner.Operator.ExecuteOperations(new FinishTurnOperation());
	}
}
