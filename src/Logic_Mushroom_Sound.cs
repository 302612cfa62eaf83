/*
 * Supplies the mushroom's idle, damage and death sound names to the shared character sound logic,
 * and adds one call for the sound of releasing small mushrooms.
 */
using UnityEngine;

public class Logic_Mushroom_Sound : Logic_Character_Sound
{
	protected override string IdleSE { get { return Parameter.Mushroom_Idle; } }
	protected override string DamageSE { get { return Parameter.Mushroom_Damage; } }
	protected override string DieSE { get { return Parameter.Mushroom_Die; } }

	/// <summary>
	/// スモールマッシュルームを放つSE
	/// </summary>
	public void SmallMushroomAttackSound()
	{
		PlaySE(Parameter.Mushroom_SmallMushroomAttack);
	}

}
