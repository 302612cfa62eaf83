using UnityEngine;

/// <summary>
/// Shows a synergy bonus as a percentage badge, hides itself when there is no gain, and can play an
/// entrance animation before the text animations.
/// </summary>
public class GouseiSynergyBonus : MonoBehaviour {
    [SerializeField]
    private exSpriteFont textBonusString;
    [SerializeField]
    private exSpriteFont textBonusValue;
    [SerializeField]
    private PunchTweenWrapperBase appearAnimation;
    [SerializeField]
    private exSpriteFontColorTween[] textAnimations;

    public void SetBonus(float bonus, bool appear) {
        // bonus is a multiplier; the part above 1 becomes a whole percent, truncated: 1.25 gives
        // 25, and 1.005 gives 0, which hides the badge.
        int intBonus = (int)((bonus - 1) * 100);

        if (intBonus <= 0) {
            gameObject.SetActive(false);
            return;
        } else {
            gameObject.SetActive(true);
        }

        textBonusValue.text = intBonus + "%";
        textBonusValue.Commit();

        // The text animations are stopped for the entrance and restarted by the handler once it
        // completes.
        if (appear) {
            foreach (var texts in textAnimations) {
                texts.Stop();
            }

            appearAnimation.AnimationCompleted += () => {
                foreach (var texts in textAnimations) {
                    texts.Play();
                }
            };

            appearAnimation.Play();
        }
    }
}
