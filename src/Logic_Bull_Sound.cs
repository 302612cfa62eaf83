/// <summary>
/// Gives the base sound logic the bull's idle, damage and death sound keys, and adds a separate
/// attack sound.
/// </summary>
public class Logic_Bull_Sound : Logic_Character_Sound
{
	protected override string IdleSE
	{
		get { return Parameter.Bull_Idle; }
	}
	protected override string DamageSE
	{
		get { return Parameter.Bull_Damage; }
	}
	protected override string DieSE
	{
		get { return Parameter.Bull_Die; }
	}

	public void AttackSE()
	{
		PlaySE(Parameter.Bull_Attack);
	}
}
