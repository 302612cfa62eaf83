/*
 * Coroutine that runs a start callback, plays a named clip, waits frame by frame until the clip
 * stops playing, then runs a finish callback. It only advances when driven through StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public class UIAnimationHelper : MonoBehaviour {
    public static IEnumerator PlayAnimationCoroutine(Animation anim, string animName,
            System.Action<Animation> onAnimationStarting = null,
            System.Action<Animation> onAnimationFinished = null) {

        if (onAnimationStarting != null) {
            onAnimationStarting(anim);
        }

        anim.Play(animName);

        // Polls once per frame; if the clip is stopped by other code, the finish callback runs on
        // the next check.
        while (anim.IsPlaying(animName)) {
            yield return null;
        }

        if (onAnimationFinished != null) {
            onAnimationFinished(anim);
        }
    }
}
