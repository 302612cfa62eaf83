/*
 * Supplies the frog's idle, damage and death sound names to the base sound logic and adds EatSE
 * for the eating sound.
 */
using UnityEngine;

public class Logic_Frog_Sound : Logic_Character_Sound
{
    #region Overrides

    protected override string IdleSE
    {
        get
        {
            return Parameter.Frog_Idle;
        }
    }

    protected override string DamageSE
    {
        get
        {
            return Parameter.Frog_Damage;
        }
    }

    protected override string DieSE
    {
        get
        {
            return Parameter.Frog_Die;
        }
    }

    #endregion

    public void EatSE()
    {
        PlaySE(Parameter.Frog_Eat);
    }
}
