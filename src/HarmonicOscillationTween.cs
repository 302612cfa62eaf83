/*
 * Runs a damped spring each frame that pulls a value toward center, and reports the value through
 * ValueUpdated while playing. Callers nudge the value by setting or adding velocity, and Play and
 * Pause turn the simulation on and off.
 */
using UnityEngine;

public class HarmonicOscillationTween : MonoBehaviour {
    public float center;
    public float period = 1.0f;
    public float drag;
    public float maxAmplitude = 1.0f;
    public float periodRandomRange;

    private float currentValue;
    private float currentVelocity;

    private bool isPlaying;
    private float coefficient;
    /// <summary>
    /// Starts at -1 so the first Update always computes the coefficient.
    /// </summary>
    private float previousPeriod = -1;

    public event System.Action<float> ValueUpdated;

    public float GetValue() {
        return currentValue;
    }

    public void SetValue(float value) {
        currentVelocity = 0.0f;
        currentValue = value;

        if (ValueUpdated != null && isPlaying) {
            ValueUpdated(currentValue);
        }
    }

    public float GetVelocity() {
        return currentVelocity;
    }

    public void SetVelocity(float velocity) {
        currentVelocity = velocity;
    }

    public void AddVelocity(float delta) {
        currentVelocity += delta;
    }

    /// <summary>
    /// Keeps the velocity if its size is at least the size of least; otherwise replaces it with
    /// least, sign included: -0.2 with least 1 becomes 1.
    /// </summary>
    public void LiftUpVelocity(float least) {
        currentVelocity = Mathf.Abs(currentVelocity) - Mathf.Abs(least) >= 0 ? currentVelocity : least;
    }

    public int VelocitySign() {
        return (currentVelocity >= 0) ? 1 : -1;
    }

    void Update() {
        if (!isPlaying) {
            return;
        }

        // The random jitter is added once per change of period, since previousPeriod then equals
        // the jittered value.
        if (period != previousPeriod) {
            period += Random.Range(-periodRandomRange, periodRandomRange);
            // Spring constant (2π/period)²; period 1 gives about 39.5.
            coefficient = Mathf.Pow(2 * Mathf.PI / period, 2);
            previousPeriod = period;
        }

        currentVelocity += (-1) * coefficient * Time.deltaTime * (currentValue - center);
        // drag removes that fraction of the velocity every frame, so the damping depends on the
        // frame rate.
        currentVelocity *= 1 - Mathf.Clamp01(drag);
        currentValue += currentVelocity * Time.deltaTime;
        // Keeps the value within center ± maxAmplitude.
        currentValue = Mathf.Clamp(currentValue, -maxAmplitude + center, maxAmplitude + center);

        if (ValueUpdated != null) {
            ValueUpdated(currentValue);
        }
    }

    public void Play() {
        isPlaying = true;
    }

    public void Pause() {
        isPlaying = false;
    }
}
