/*
 * Plays a bottle's appearance in two chained steps, the body tween and then the cap tween, and
 * reports each step's end through events. Init should reset both tweens before Play.
 */
using UnityEngine;

public class GouseiBottleAnimationPlayer : MonoBehaviour
{
	[SerializeField]
	private ToggleTransformTweener bottleAppearingAnimationTween;

	[SerializeField]
	private ToggleTransformTweener bottleCapAnimationTween;

	public event System.Action AppearingAnimationFinished;

	public event System.Action AnimationFinished;

	public void Init()
	{
		bottleAppearingAnimationTween.Init();
		bottleCapAnimationTween.Init();
	}

	public void Play()
	{
		bottleAppearingAnimationTween.PlayTween("Appear", OnAppearingAnimationFinished);
	}

	private void OnAppearingAnimationFinished(GameObject obj)
	{
		// The cap animation starts before AppearingAnimationFinished is raised, so listeners see
		// the cap already moving; AnimationFinished follows when the cap finishes.
		bottleCapAnimationTween.PlayTween("Appear", OnCapAnimationFinished);

		if (AppearingAnimationFinished != null)
		{
			AppearingAnimationFinished();
		}
	}

	private void OnCapAnimationFinished(GameObject obj)
	{
		if (AnimationFinished != null)
		{
			AnimationFinished();
		}
	}
}
