/*
 * Animates a phase icon. Play picks the icon's frame from a PHASE_TYPE value. ShowClearedEffect
 * fades an overlay sprite in over the icon and, when that tween completes, chains into
 * HideClearedEffect, which switches the icon to frame 1 and cross-fades the two. ShowCurrentEffect
 * shrinks a blade sprite onto the icon while starting a preloaded effect and a sound effect. Every
 * iTween step recolours or rescales sprites and calls Commit so the change is drawn.
 */
using UnityEngine;

public class PhaseIconController : MonoBehaviour {

    /// <summary>
    /// The numeric values are passed straight to SetFrame as frame indices of the icon's default
    /// animation.
    /// </summary>
    public enum PHASE_TYPE {
        NOTCLEAR = 0,
        CLEAR = 1,
        BOSS = 2,
    };

    [SerializeField]
    private exSprite phaseCleared;
    [SerializeField]
    private exSpriteAnimation phaseIcon;
    [SerializeField]
    private exSprite clearBlade;

    private EffectBase clearEffect;

    void Awake() {
        Singleton<EffectManager>.I.LoadEffect(Singleton<EffectManager>.I.EffectParam.PhaseForward, 1);
        // Zero scale keeps the overlay hidden until ShowClearedEffect gives it scale one; the hide
        // tween returns it to zero.
        phaseCleared.transform.localScale = Vector3.zero;
    }

    public void Play(PHASE_TYPE phase) {
        clearBlade.renderer.enabled = false;
        phaseIcon.SetFrame(phaseIcon.defaultAnimation.name, (int)phase);
        phaseIcon.Resume();
    }

    public void ShowClearedEffect() {
        clearBlade.renderer.enabled = false;

        // The overlay is moved to the icon's position, offset one unit along negative Z.
        phaseCleared.transform.position = phaseIcon.transform.position + Vector3.back;
        phaseCleared.transform.localScale = Vector3.one;

        phaseCleared.color = Color.clear;
        phaseCleared.Commit();

        iTween.ValueTo(phaseCleared.gameObject, iTween.Hash(
            "from", 0, "to", 1, "time", 0.5f,
            "easetype", iTween.EaseType.easeInQuart,
            "onupdate", new System.Action<float>((value) => {
                phaseCleared.color = new Color(1f, 1f, 1f, value);
                phaseCleared.Commit();
        }),
        "oncomplete", new System.Action(() => {
            HideClearedEffect();
        })
        ));
    }

    private void HideClearedEffect() {

        // Frame 1 is the same index as PHASE_TYPE.CLEAR.
        phaseIcon.SetFrame(phaseIcon.defaultAnimation.name, (int)1);//常設解放
        phaseIcon.Resume();

        phaseIcon.GetComponent<exSprite>().color = Color.clear;
        phaseIcon.GetComponent<exSprite>().Commit();

        // The value runs from 1 to 0, so the icon's alpha (1 - value) rises from 0 to 1 while the
        // overlay's alpha falls to 0, which gives a cross-fade over half a second.
        iTween.ValueTo(phaseCleared.gameObject, iTween.Hash(
            "from", 1, "to", 0, "time", 0.5f,
            "easetype", iTween.EaseType.easeOutQuart,
            "onupdate", new System.Action<float>((value) => {
                phaseIcon.GetComponent<exSprite>().color = new Color(1f, 1f, 1f, 1 - value);
                phaseIcon.GetComponent<exSprite>().Commit();

                phaseCleared.color = new Color(1f, 1f, 1f, value);
                phaseCleared.Commit();
        }),
        "oncomplete", new System.Action(() => {
            phaseCleared.transform.localScale = Vector3.zero;
        })
        ));

    }

    public void ShowCurrentEffect() {
        // The effect is parented to the icon and placed 10 units along negative Z from it.
        GameObject effect = Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.PhaseForward).gameObject;
        effect.transform.parent = phaseIcon.transform;
        effect.transform.localPosition = Vector3.back * 10f;

        // Alpha is (4 - x) / 3 while the scale shrinks from 4 to 1: x = 4 gives 0, x = 2.5 gives
        // 0.5 and x = 1 gives 1.
        float initSize = 4f;

        clearBlade.transform.localScale = Vector3.one * initSize;
        clearBlade.color = new Color(1f, 1f, 1f, 0f);
        clearBlade.Commit();

        clearBlade.renderer.enabled = true;

        // The 0.5 s delay holds the blade at scale 4 with alpha 0 before the 0.3 s shrink begins.
        iTween.ValueTo(clearBlade.gameObject, iTween.Hash(
            "from", clearBlade.transform.localScale, "to", Vector3.one, "time", 0.3f, "delay", 0.5f,
            "easetype", iTween.EaseType.easeOutQuart,
            "onupdate", new System.Action<Vector3>((value) => {
                clearBlade.transform.localScale = value;
                clearBlade.color = new Color(1f, 1f, 1f, (initSize - value.x) / (initSize - 1));
                clearBlade.Commit();
                if (value.x > 0.9f) {
                    // The IsPlaying check keeps later tween steps from restarting an effect that
                    // is already running.
                    if (!effect.GetComponent<EffectBase>().IsPlaying())
                        effect.GetComponent<EffectBase>().Play();
                }
        })
        ));

        // The sound is scheduled 0.4 s after the call, just before the delayed shrink starts at
        // 0.5 s.
        this.InvokeAfterSeconds(0.4f, () =>
        {
            Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Battle_PhaseAdvance);
        });

    }
}
