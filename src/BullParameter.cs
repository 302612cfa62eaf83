/// <summary>
/// Bull monster parameters; adds nothing to the shared monster fields it inherits.
/// </summary>
public class BullParameter : MonsterParameter
{
}
