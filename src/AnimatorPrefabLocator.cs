/*
 * After PrefabLocator creates an instance, assigns the serialized controller to the Animator that
 * GetInstance returns, and does nothing when that Animator is null.
 */
using UnityEngine;

public class AnimatorPrefabLocator : PrefabLocator
{
	[SerializeField]
private RuntimeAnimatorController runtimeAnimationController;

protected override void OnInstanceCreated()
{
	Animator animator = GetInstance<Animator>();

	if (animator == null)
	{
		return;
	}

	animator.runtimeAnimatorController = runtimeAnimationController;
}
}
