/*
 * Drives the small mushroom scatter animation by setting the animator's SpecialAttack integer to 1
 * to begin it and back to 0 to end it.
 */
using UnityEngine;

public class Logic_Mushroom_Animation : CharacterAnimation
{
	/// <summary>
	/// small_mushroomを撒く演出
	/// </summary>
	public void BeginSmallMushroomAttack()
	{
		CacheAnimator.SetInteger(AnimatorHashes.GetHash("SpecialAttack"), 1);
	}

	public void EndSmallMushroomAttack()
	{
		CacheAnimator.SetInteger(AnimatorHashes.GetHash("SpecialAttack"), 0);
	}
}
