/*
 * Keeps every SmoothMoves animation state on this object playing at the slow-motion controller's
 * FixedTimeScale, reapplied each frame. It removes itself at Start when no SlowmoController
 * exists, and does nothing when the object has no BoneAnimation.
 */
using UnityEngine;

/// <summary>
/// SmoothMoveの再生速度に滑らかに補完するクラス
/// </summary>
public class AsyncSMAnimation : MonoBehaviour {

    private SmoothMoves.AnimationStateSM[] states;

	// Use this for initialization
	void Start () {
        if (Singleton<SlowmoController>.I == null)
        {
            Object.Destroy(this);
            return;
        }

        if (GetComponent<SmoothMoves.BoneAnimation>())
        {
            states = GetComponent<SmoothMoves.BoneAnimation>().mAnimationStates;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (states != null)
        {
            foreach (var state in states)
            {
                state.speed = Singleton<SlowmoController>.I.FixedTimeScale;
            }
        }
	}
}
