/// <summary>
/// Supplies the plant's idle, damage and death sound names to the base sound logic and adds EatSE
/// for the eating sound.
/// </summary>
public class Logic_Plant_Sound : Logic_Character_Sound
{
    //
    // Member methods
    //

    protected override string IdleSE
    {
        get { return Parameter.Plant_Idle; }
    }

    protected override string DamageSE
    {
        get { return Parameter.Plant_Damage; }
    }

    protected override string DieSE
    {
        get { return Parameter.Plant_Die; }
    }

    public void EatSE()
    {
        PlaySE( Parameter.Plant_Eat );
    }
}
