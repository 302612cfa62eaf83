using UnityEngine;

/// <summary>
/// Plays a success banner in stages: the appear tweens run first, then particles and a bounce, then
/// a disappear scheduled 1.5 seconds later.
/// </summary>
public class GouseiResultSuccessfulMessage : MonoBehaviour {
    [SerializeField]
    private ToggleTransformTweener tweenAppear;
    [SerializeField]
    private ToggleColorTweener tweenAppearColor;
    [SerializeField]
    private PunchScaleTween tweenBounce;
    [SerializeField]
    private iTweenEvent tweenFloating;
    [SerializeField]
    private iTweenEvent tweenRotation;
    [SerializeField]
    private iTweenEvent tweenParticleScaling;
    [SerializeField]
    private ParticleSystem particleMagicPowder;

    /// <summary>
    /// The Init calls and the rotation and scale resets put every tween back at its start, so Play
    /// can be repeated.
    /// </summary>
    public void Play() {
        tweenAppearColor.Init();
        tweenAppear.Init();
        tweenBounce.Init();

        tweenRotation.transform.localRotation = Quaternion.identity;
        tweenParticleScaling.transform.localScale = Vector3.one;

        tweenAppearColor.PlayTween(ToggleColorTweener.State.Appear.ToString(), null);

        tweenAppear.PlayTween(ToggleTransformTweener.State.Appear.ToString(), obj => {
            particleMagicPowder.Play();

            tweenBounce.Play();

            // Invoke looks Disappear up by name, so renaming that method breaks this delay.
            Invoke("Disappear", 1.5f);
        });
    }

    private void Disappear() {
        // Skips the exit tweens when the particle-scaling object is no longer active in the
        // hierarchy at the time the delay fires.
        if (!tweenParticleScaling.gameObject.activeInHierarchy) {
            return;
        }

        tweenParticleScaling.Play();
        tweenAppearColor.PlayTween(ToggleColorTweener.State.Initial.ToString(), null);

        tweenAppear.PlayTween(ToggleTransformTweener.State.Disappear.ToString(), obj => {
        });
    }
}
