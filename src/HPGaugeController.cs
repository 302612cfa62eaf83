/*
 * Draws an HP ring by sliding the ring material's horizontal texture offset between 0 and 0.5,
 * tinted by player type. Initialize stores the maximum and current HP and starts a tween only when
 * the current value changed. SetHPRingTo tweens the offset from the last recorded ring size to the
 * target.
 */
using System;
using UnityEngine;

public class HPGaugeController : MonoBehaviour {
    [SerializeField]
    private Material ringMaterial;
    [SerializeField]
    private exSprite ringSprite;
    [SerializeField]
    private exSprite ringBg;


    /// <summary>
    /// Start value for the next tween, updated only when a tween completes or is cancelled.
    /// </summary>
    private float currentRingSize;

    private int currentHP;
    private int maxHP;

    void Awake() {
        // 0.5 is the offset that HpToRingSize returns for full HP.
        ringMaterial.mainTextureOffset = new Vector2(0.5f, 0);
    }

    public void Initialize(int current, int max, PLAYER_TYPE type) {
        maxHP = max;
        OnChangeRingColor(type);

        if (currentHP != current) {
            currentHP = current;
            SetHPRingTo(current);
        }
    }

    public void SetHPRingTo(int to, float duration = 0.3f) {
        // A running tween is stopped first and its start value snapped, so the two tweens do not
        // run at once.
        if (gameObject.GetComponent<iTween>()) {
            OnCancel();
        }

        iTween.ValueTo(gameObject, iTween.Hash(
                "from", currentRingSize,
                "to", HpToRingSize(to, maxHP),
                "time", duration,
                "onupdate", (System.Action<float>)((value) => {
                    ringMaterial.mainTextureOffset = new Vector2(value, 0);
                }),
                "oncomplete", "OnComplete",
                "easetype", iTween.EaseType.easeInOutQuart));
    }

    public void OnChangeRingColor(PLAYER_TYPE type) {
        if (type == PLAYER_TYPE.PLAYER) {
            Color blue = new Color(0.0f, 0.7f, 1.0f, 1.0f);
            ringSprite.color = blue;
            ringBg.color = blue;
        } else {
            ringSprite.color = Color.red;
            ringBg.color = Color.red;
        }

        ringSprite.Commit();
        ringBg.Commit();
    }

    /// <summary>
    /// Records the ring size for currentHP, the value Initialize stored, not for the last target
    /// passed to SetHPRingTo.
    /// </summary>
    void OnComplete() {
        currentRingSize = HpToRingSize(currentHP, maxHP);
    }

    void OnCancel() {
        iTween.Stop(gameObject);
        OnComplete();
    }

    /// <summary>
    /// Divides hp by the maxHP field, halves the result and clamps it to 0..0.5: 30 of 60 gives
    /// 0.25, and 80 of 60 stays at 0.5.
    /// </summary>
    float HpToRingSize(int hp, int maxHp) {
        float current = hp;
        float max = maxHP;
        float result = (current / max / 2.0f);
        return Mathf.Clamp(result, 0, 0.5f);
    }
}
