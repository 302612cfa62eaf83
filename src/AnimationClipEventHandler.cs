using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationClipEventHandler : MonoBehaviour
{
    public static string ON_ANIMATION_FINISHED = "OnAnimationFinished";

    /// <summary>
    /// AnimationClipの再生終了時に発生するイベント
    /// </summary>
    public event System.Action<Animation> AnimationFinished;

    // Clips that already carry the event: it is on the shared clip, so it is added once a clip.
    static readonly System.Collections.Generic.HashSet<AnimationClip> hookedClips = new System.Collections.Generic.HashSet<AnimationClip>();

    void Start()
    {
        if (!hookedClips.Add(animation.clip)) {
            return;
        }
        AnimationEvent evt = new AnimationEvent();
        // Adds an event at the end of the default clip, so the finish callback fires on every
        // play.
        evt.time = animation.clip.length;
        evt.functionName = ON_ANIMATION_FINISHED;
        // RequireReceiver logs an error if nothing handles the event. This component is the
        // receiver, so it must stay on the same object.
        evt.messageOptions = SendMessageOptions.RequireReceiver;

        animation.clip.AddEvent(evt);
    }

    /// <summary>
    /// AnimationEventHandlerをフックして呼び出されるメソッド
    /// </summary>
    void OnAnimationFinished()
    {
        if (AnimationFinished != null) {
            AnimationFinished( animation );
        }
    }
}
