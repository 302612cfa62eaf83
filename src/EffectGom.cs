/*
 * Drives a pull-and-release band with iTween. SetPower sets a target for the pull joint along
 * local forward in proportion to power, and Update copies that target onto the joint and thins the
 * joint as it moves away from rest. Release stops Update from moving the joint, tweens the joint
 * back with an elastic ease, runs the callback and then calls Reset to restore the rest pose.
 * OnAppear and OnRemove grow or shrink the pole and fade the model tint over half a second.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class EffectGom : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _gomModels = new GameObject[2];
    
    [SerializeField]
    private Vector3 m_TargetPos;

    /// <summary>
    /// The rest position captured in Awake; Reset, SetPower and the thickness calculation all
    /// measure from it.
    /// </summary>
    private Vector3 m_OriginalOffset;

    [SerializeField]
    private Transform m_PullBase;

    [SerializeField]
    private Transform m_PullJoint;

    private int count = 0;
    public bool isPoleAppeared;
    
    [SerializeField]
    private GameObject _poleRoot;

    /// <summary>
    /// The direction of the sideways jitter. It flips after every second SetPower call, so
    /// successive calls go +, +, −, −, +.
    /// </summary>
    private float sign = 1f;

    [SerializeField]
    private float PullJointThickness = 0.5f;

    private bool isRelease;

    private void Awake()
    {
        isRelease = false;
        m_TargetPos = m_PullJoint.localPosition;
        m_OriginalOffset = m_PullJoint.localPosition;
    }

    public void Reset()
    {
        isRelease = false;
        m_TargetPos = m_OriginalOffset;
        m_PullJoint.localPosition = m_OriginalOffset;
        m_PullJoint.localScale = Vector3.one;
    }

    public void Release(Action onEnd)
    {
        isRelease = true;
        StartCoroutine(ReleaseAnimation(onEnd));
        return;
    }

    // [0, 1.0]
    public void SetPower(float power)
    {
        // With power 0.5 and m_MaxLength 3, the target moves 1.5 forward and 0.0025 sideways; the
        // sideways part grows with the square of power.
        m_TargetPos = m_OriginalOffset + Vector3.forward * power * m_MaxLength + Vector3.right * sign * power * power * 0.01f;

        count++;

        if (count % 2 == 0)
        {
            sign *= -1f;
        }
    }

    private void Update()
    {
        // While releasing, the iTween motion owns the position, so the stored target must not
        // overwrite it.
        if (!isRelease)
        {
            m_PullJoint.localPosition = m_TargetPos;
        }
        UpdateJointScale();
    }

    private void UpdateJointScale()
    {
        // Pull玉の位置に応じて、玉以外の位置の太さを変える

        Vector3 local = m_PullJoint.localPosition - m_OriginalOffset;

        if (Vector3.SqrMagnitude(local) > 0f)
        {
            // The ratio falls with squared distance. At distance 2 it is 3 / 4 × 0.5 = 0.375. At
            // distance 1 it is 1.5, which is ignored, so the previous scale stays until Reset.
            float ratio = m_MaxLength / Vector3.SqrMagnitude(local) * PullJointThickness;

            if (ratio < 1f)
            {
                m_PullJoint.localScale = new Vector3(ratio, ratio, 1f);
            }
        }
    }

    private float m_MaxLength = 3f;

    private IEnumerator ReleaseAnimation(Action onEnd)
    {
        yield return new WaitForSeconds(0.15f);
        iTween.MoveTo(m_PullJoint.gameObject, iTween.Hash(
            "x", m_OriginalOffset.x, "z", m_OriginalOffset.z,
            "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));

        yield return new WaitForSeconds(0.05f);
        OnReleased(onEnd);
    }

    private void OnReleased(Action onEnd)
    {
        // The callback runs before Reset, while isRelease is still true.
        if (onEnd != null)
        {
            onEnd();
        }
        Reset();
    }


    public void OnAppear()
    {
        // Repeat calls are ignored while the pole is shown; OnRemove clears the flag.
        if (isPoleAppeared)
        {
            return;
        }

        isPoleAppeared = true;
        _poleRoot.transform.localScale = Vector3.zero;

        // Finishes any running tween on this object first, so an appear and a remove never animate
        // at once.
        iTween.Complete(gameObject);
        // iTween calls OnUpdateAppear by name on each step, passing a rate from 0 to 1.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateAppear"));
    }

    private void OnUpdateAppear(float rate)
    {
        _poleRoot.transform.localScale = new Vector3(1f, Mathf.Lerp(0f, 1f, rate), 1f);

        foreach(var p in _gomModels)
        {
            // The tint runs from black to mid grey as the pole grows; OnUpdateRemove runs both
            // ramps in reverse.
            p.renderer.material.SetColor("_TintColor", Color.Lerp(new Color(0, 0, 0, 1f), new Color(0.5f, 0.5f, 0.5f, 1f), rate));
        }
    }

    public void OnRemove()
    {
        if (!isPoleAppeared)
        {
            return;
        }
        isPoleAppeared = false;

        iTween.Complete(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateRemove"));
    }

    private void OnUpdateRemove(float rate)
    {
        _poleRoot.transform.localScale = new Vector3(1f, Mathf.Lerp(1f, 0f, rate), 1f);
        
        foreach(var p in _gomModels)
        {
            p.renderer.material.SetColor("_TintColor", Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 1f), new Color(0, 0, 0, 1f), rate));
        }
    }
}
