/*
 * Animates the knight's core. It spins about the vertical axis all the time. Reveal moves it under
 * the knight's root one unit up, plays the destroy sound half a second later, starts the core
 * effect with its chaser following the core, and records the reveal time. While the owner's HP is
 * zero or less, Update bobs the core: two seconds of hops, then a small steady rise and fall.
 * Conceal moves it back under the core bone.
 */
using UnityEngine;
using System.Collections;

public class UndeadKnightCore : MonoBehaviour {
    private const float EXPOSED_CORE_BASE_HEIGHT = 1;
    private const float EXPOSED_CORE_JUMP_TIME = 2;
    private const float EXPOSED_CORE_JUMP_HEIGHT = 1;
    private const float EXPOSED_CORE_JUMP_FREQUENCY = 0.5f;
    private const float EXPOSED_CORE_UP_DOWN_HEIGHT = 0.1f;
    private const float EXPOSED_CORE_UP_DOWN_FREQUENCY = 0.5f;
    private const float EXPOSED_CORE_UP_DOWN_LERP = 0.25f;

    public UndeadKnight Owner;
    
    private Transform _transform;
    private float _rotationTimeOffset;
    private float _exposingTime;

    public Transform CacheTrans {
        get { return _transform; }
    }

    public void Reveal () {
        // Delayed by half a second.
        UnityUtils.InvokeAfterSeconds(this, 0.5f, () => {
            Owner.Sound.DestroySound();
        });
        _transform.parent = Owner.CacheTrans;
        _transform.localPosition = Vector3.up * EXPOSED_CORE_BASE_HEIGHT;
        Owner.Effect.CoreEffect.Begin();
        if (Owner.Effect.CoreEffect.EffectInstance != null) {
            var chaser = Owner.Effect.CoreEffect.EffectInstance.GetComponent<Chaser>();
            chaser.Target = _transform;
            chaser.UpdatePosition();
        }
        _exposingTime = Time.time;
    }

    public void Conceal () {
        _transform.parent = Owner.CoreNull;
        iTween.ValueTo(gameObject, new Hashtable {
            { "from", 0f },
            { "to", 1f },
            { "onupdate", (System.Action<float>) ((t) => {
                // Each step lerps from the current position, so the gap closes faster than linear;
                // at t equal to 1 the core reaches the bone.
                _transform.position = Vector3.Lerp(_transform.position, Owner.CoreNull.position, t);
            }) },
            { "time", EXPOSED_CORE_JUMP_TIME },
            { "easetype", iTween.EaseType.easeInOutQuad },
            { "oncomplete", (System.Action) (() => {
                // Zeroes the local offset at the end, so the core rests exactly on the bone.
                _transform.localPosition = Vector3.zero;
            }) },
        });
        Owner.Effect.CoreEffect.End();
    }

    private void Awake () {
        _transform = transform;
        _rotationTimeOffset = Random.Range(0, 360);
    }

    private void Update () {
        // At 0.5 turns per second this is 180 degrees per second, starting from the random angle
        // set in Awake.
        _transform.rotation = Quaternion.AngleAxis(Time.time * 360f * EXPOSED_CORE_UP_DOWN_FREQUENCY + _rotationTimeOffset, Vector3.up);

        if (Owner.Status.HP <= 0) {
            var v = _transform.localPosition;
            var elapsedTime = Time.time - _exposingTime;
            if (elapsedTime <= EXPOSED_CORE_JUMP_TIME) {
                v.y = EXPOSED_CORE_BASE_HEIGHT;
                // The absolute sine gives hops one unit high peaking at 0.5 and 1.5 seconds and
                // touching the base at 0, 1 and 2 seconds, so there are two hops before the steady
                // phase.
                v.y += Mathf.Abs(Mathf.Sin(elapsedTime * 2 * Mathf.PI * EXPOSED_CORE_JUMP_FREQUENCY) * EXPOSED_CORE_JUMP_HEIGHT);
            } else {
                v.y = EXPOSED_CORE_BASE_HEIGHT;
                // Rises and falls 0.1 unit with a two-second period, timed by the game clock
                // rather than the reveal time.
                v.y += Mathf.Sin(Time.time * 2 * Mathf.PI * EXPOSED_CORE_UP_DOWN_FREQUENCY) * EXPOSED_CORE_UP_DOWN_HEIGHT;
            }
            // Moves a quarter of the remaining gap each frame, so the easing speed depends on
            // frame rate.
            _transform.localPosition = Vector3.Lerp(_transform.localPosition, v, EXPOSED_CORE_UP_DOWN_LERP);
        }
    }
}
