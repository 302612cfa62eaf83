/// <summary>
/// Integer priority constants in descending order, from TutorialPlayer at 100 down to TailAttack at
/// 10.
/// </summary>
public static class SpeedPriorities
{
    public const int TutorialPlayer = 100;
    public const int ExchangedPlayer = 20;
    public const int PhaseStartPlayer = 18;
    public const int Resurrection = 15;
    public const int TailAttack = 10;
}
