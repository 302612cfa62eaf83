/// <summary>
/// Overrides entry and exit only to call the base, adding no behaviour.
/// </summary>
public class State_Character_Stunned : State<CharacterBase>
{
	public override void OnEnter()
	{
		base.OnEnter();
	}

	public override void OnExit()
	{
		base.OnExit();
	}
}
