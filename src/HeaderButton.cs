/*
 * Opens and closes one header button by playing its tweener's Opened or Closed state, and
 * Initialize resets the tweener. Open can run a callback once its tween finishes; Close passes no
 * callback.
 */
using System;
using UnityEngine;

public class HeaderButton : MonoBehaviour {
    [SerializeField]
    private EX2D_Button m_Button;

    [SerializeField]
    private ToggleTransformTweener m_ButtonTweener;
    
    public void Initialize() {
        m_ButtonTweener.Init();
    }

    public void Open(Action callback = null) {
        m_ButtonTweener.PlayTween(ToggleTransformTweener.State.Opened.ToString(), obj => {
            if (callback != null) {
                callback();
            }
        });
    }

    public void Close() {
        m_ButtonTweener.PlayTween(ToggleTransformTweener.State.Closed.ToString());
    }
}
