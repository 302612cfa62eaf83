/*
 * Base for labels that show an integer, optionally animating with iTween from the value currently
 * shown to a new one. Subclasses supply how the text is written and read back, and Awake resets
 * the label to 0.
 */
using UnityEngine;

public abstract class CountUpLabelBase : MonoBehaviour
{
    [SerializeField]
    protected string numberFormat = "{0:0}";

    private void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        this.SetText(0);
    }

    public void Stop()
    {
        iTween.Stop(this.gameObject);
    }

    public void SetValue(int value, float animationDuration = 0, System.Action onAnimationFinished = null)
    {
        int current = this.GetCurrentValue();

        // A duration of zero or less sets the text at once; otherwise each tween update shows the
        // rounded value, and completion writes the exact target before the callback.
        if (animationDuration > float.Epsilon)
        {
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", (float)current,
                "to", (float)value,
                "time", animationDuration,
                "easetype", iTween.EaseType.easeInOutQuart,
                "onupdate", (System.Action<float>)((float v) => {
                    this.SetText(Mathf.RoundToInt(v));
                }),
                "oncomplete", (System.Action)(() => {
                    this.SetText(value);

                    if (onAnimationFinished != null)
                    {
                        onAnimationFinished();
                    }
                })
            ));

        }
        else
        {
            this.SetText(value);
        }
    }

    public abstract int GetCurrentValue();
    public abstract void SetText(int value);
}
