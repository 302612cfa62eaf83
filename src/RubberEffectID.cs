/// <summary>
/// Effect ids: IdleEffect is 0 and AttackWaitingDust is 1.
/// </summary>
public enum RubberEffectID
{
	IdleEffect,
	AttackWaitingDust
}
