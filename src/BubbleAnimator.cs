/*
 * Bobs a transform up and down and pulses its scale, both phase-shifted by a random angle per
 * instance. The pulse is multiplied by a base scale that Appear tweens from 0 to 1 on Start and on
 * each enable. Disabling the object zeroes its scale.
 */
using System;
using System.Collections;
using UnityEngine;

public class BubbleAnimator : MonoBehaviour {
    private Transform _cachedTransform;

    private float _randomAngle;
    private float _baseScale;
    
    public float AppearingTime = 0.4f;
    public float UpDownHeight = 0.1f;
    public float UpDownFrequency = 0.5f;
    public float VibrationScale = 0.1f;
    public float VibrationFrequency = 2f;

    private void Awake() {
        _cachedTransform = transform;
        // A random phase in radians keeps separate bubbles from moving in sync.
        _randomAngle = UnityEngine.Random.Range(0, 360) * Mathf.Deg2Rad;
    }

    private void Start() {
        Appear();
    }

    private void OnEnable() {
        Appear();
    }

    private void Update() {
        float theta = (2 * Mathf.PI) * UpDownFrequency * Time.time + _randomAngle;
        // The offset stays within plus or minus half of UpDownHeight, so 0.1 gives a range of
        // -0.05 to 0.05.
        float posY = Mathf.Sin(theta) / 2f * UpDownHeight;
        _cachedTransform.localPosition = new Vector3(0, posY, 0);

        float phi = (2 * Mathf.PI) * VibrationFrequency * Time.time + _randomAngle;
        // The scale swings between 1 - V/2 and 1 + V/2; for V = 0.1 that is 0.95 to 1.05.
        float scale = 1 - VibrationScale / 2f;
        scale += ((Mathf.Sin(phi) + 1) / 2f) * VibrationScale;
        _cachedTransform.localScale = Vector3.one * _baseScale * scale;
    }

    private void OnDisable() {
        _cachedTransform.localScale = Vector3.zero;
    }

    private void Appear() {
        // Start and OnEnable can both call this, so the named tween is stopped first to keep only
        // one running.
        iTween.StopByName(gameObject, "appear");
        _baseScale = 0;
        iTween.ValueTo(gameObject, new Hashtable(){
            {"name", "appear"},
            {"from", 0f},
            {"to", 1f},
            {"time", AppearingTime},
            {"onupdate", new System.Action<float>((t) => {
                _baseScale = t;
            })},
            {"easetype", iTween.EaseType.easeOutQuad}
        });
    }
}
