using UnityEngine;

/// <summary>
/// UndeadKnightの効果音
/// </summary>
public class Logic_UndeadKnight_Sound : Logic_Character_Sound
{

    /// <summary>
    /// 破壊音
    /// </summary>
    public void DestroySound()
    {
        PlaySE(Parameter.UndeadKnight_Destroy);
    }
}
