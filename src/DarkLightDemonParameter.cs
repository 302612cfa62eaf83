/// <summary>
/// Dark light demon parameters; adds nothing to the shared monster fields it inherits.
/// </summary>
public class DarkLightDemonParameter : MonsterParameter
{
}
