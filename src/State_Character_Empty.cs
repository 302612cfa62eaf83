/// <summary>
/// Adds nothing to State&lt;CharacterBase&gt;; all behaviour comes from the base.
/// </summary>
public class State_Character_Empty : State<CharacterBase>
{
}
