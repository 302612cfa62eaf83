/*
 * Animates one showcase item into its resting pose. Appear caches the transform the first time it
 * runs, and that cached pose becomes the target of every later tween. Each TweenDefinition forces
 * a start pose, such as the center point, near-zero scale or a turned-back rotation. It then
 * drives the item back to the cached values with iTween.ValueTo over duration after delay,
 * snapping to them on completion. Duration reports the longest delay plus duration, which
 * GachaShowCase waits for before calling its own finish callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GachaShowCaseDisplayObject : MonoBehaviour
{
    [Serializable]
    public class TweenDefinition
    {
        public enum TweenType
        {
            POPUP,
            ROTATE,
            FADE,
            SCALE_PUNCH,
        }

        public float delay;
        public float duration;
        public float parameter;
        public TweenType tweenType;

        /// <summary>
        /// Each definition runs on its own, so an object with several definitions animates them in
        /// parallel.
        /// </summary>
        public void StartTween(GachaShowCaseDisplayObject owner, Action onFinished = null)
        {
            switch (tweenType)
            {
            case TweenType.POPUP:
                this.StartPopUp(owner, onFinished);
                break;
            case TweenType.ROTATE:
                this.StartRotate(owner, onFinished);
                break;
            case TweenType.FADE:
                this.StartFade(owner, onFinished);
                break;
            case TweenType.SCALE_PUNCH:
                this.StartScalePunch(owner, onFinished);
                break;
            }
        }

        private void StartPopUp(GachaShowCaseDisplayObject owner, Action onFinished)
        {
            // tweenCenterPosition must be set before a POPUP runs, and GachaShowCase assigns it in
            // OpeningAnimation.
            var fromPos = owner.tweenCenterPosition.position;
            var fromScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
            // Only the position tween gets onFinished, so the callback fires once even though two
            // tweens run.
            this.StartPositionFrom(owner, fromPos, iTween.EaseType.easeOutElastic, onFinished);
            this.StartScaleFrom(owner, fromScale, iTween.EaseType.easeOutElastic);
        }

        private void StartRotate(GachaShowCaseDisplayObject owner, Action onFinished)
        {
            // The tween starts at the default rotation minus parameter around Y. With parameter
            // 360 and a default Y of 30, it runs from -330 to 30, which is a full turn.
            var fromRotation = new Vector3(0F, parameter, 0F);
            // X and Z scale collapse while Y is kept, so the item widens out as it turns.
            var fromScale = owner.transform.localScale.MergeX(0.0001f).MergeZ(0.0001f);
            this.StartRotateBy(owner, fromRotation, iTween.EaseType.easeOutExpo, onFinished);
            this.StartScaleFrom(owner, fromScale, iTween.EaseType.easeOutExpo);
        }

        private void StartFade(GachaShowCaseDisplayObject owner, Action onFinished)
        {
            if (onFinished != null)
            {
                onFinished();
            }
        }

        private void StartScalePunch(GachaShowCaseDisplayObject owner, Action onFinished)
        {
            // Only Y collapses, so the item grows upward back to its cached scale.
            var fromScale = owner.transform.localScale.MergeY(0.0001f);
            this.StartScaleFrom(owner, fromScale, iTween.EaseType.easeOutElastic, onFinished);
        }

        private void StartPositionFrom(GachaShowCaseDisplayObject owner, Vector3 from, iTween.EaseType easeType, Action onFinished = null)
        {
            var defaultPostion = owner.cachedDefaultWorldPosition;
            // The start position is applied at once, so the item waits at the center during the
            // delay rather than at rest.
            owner.transform.position = from;
            Debug.Log("defaultPostion : " + defaultPostion + " from : " + from);

            this.ValueTo<Vector3>(owner.gameObject, easeType, from, defaultPostion, delegate(Vector3 v)
            {
                owner.transform.position = v;
            }, delegate(Vector3 v)
            {
                // Assigning the cached value on completion makes the item end exactly at the
                // cached point.
                owner.transform.position = defaultPostion;

                if (onFinished != null)
                {
                    onFinished();
                }
            });
        }

        private void StartScaleFrom(GachaShowCaseDisplayObject owner, Vector3 from, iTween.EaseType easeType, Action onFinished = null)
        {
            // Rotater is switched off while the scale animates and turned back on in the
            // completion callback.
            var rotater = owner.GetComponent<Rotater>();
            if (rotater != null)
            {
                rotater.enabled = false;
            }

            var defaultScale = owner.cachedDefaultScale;
            owner.transform.localScale = from;

            this.ValueTo<Vector3>(owner.gameObject, easeType, from, defaultScale, delegate(Vector3 v)
            {
                owner.transform.localScale = v;
            }, delegate(Vector3 v)
            {
                owner.transform.localScale = defaultScale;
                if (rotater != null)
                {
                    rotater.enabled = true;
                }

                if (onFinished != null)
                {
                    onFinished();
                }
            });
        }

        private void StartRotateBy(GachaShowCaseDisplayObject owner, Vector3 amount, iTween.EaseType easeType, Action onFinished = null)
        {
            var defaultRotation = owner.cachedDefaultRotation.eulerAngles;
            // eulerAngles lie in 0 to 360, so the subtraction can go negative. Quaternion.Euler
            // accepts that, and tweening the angle vector passes through every angle in between.
            var fromRotation = defaultRotation - amount;
            owner.transform.localRotation = Quaternion.Euler(fromRotation); 

            this.ValueTo<Vector3>(owner.gameObject, easeType, fromRotation, defaultRotation, delegate(Vector3 v)
            {
                owner.transform.localRotation = Quaternion.Euler(v);
            }, delegate(Vector3 v)
            {
                owner.transform.localRotation = Quaternion.Euler(defaultRotation);

                if (onFinished != null)
                {
                    onFinished();
                }
            });
        }

        /// <summary>
        /// The tween runs on obj, with its time and delay taken from this definition.
        /// </summary>
        private void ValueTo<T>(GameObject obj, iTween.EaseType easeType, T fromValue, T toValue, Action<T> onUpdate, Action<T> onComplete)
        {
            iTween.ValueTo(obj, iTween.Hash(
                "from", fromValue,
                "to", toValue,
                "looptype", iTween.LoopType.none,
                "easetype", easeType,
                "time", this.duration,
                "delay", this.delay,
                "onupdate", onUpdate,
                "oncomplete", onComplete
            ));
        }
    }

    private bool isTransformCached;
    [SerializeField]
    private List<TweenDefinition> tweenDefinitions;
    [HideInInspector]
    public Transform tweenCenterPosition;

    private Vector3 _cachedDefaultWorldPosition;
    private Vector3 _cachedDefaultLocalPosition;
    private Quaternion _cachedDefaultRotation;
    private Vector3 _cachedDefaultScale;

    public void Appear(bool withTween)
    {
        gameObject.SetActive(true);

        // The pose is cached once only, so later Appear calls tween back to the first pose even if
        // the object was moved since.
        if (!this.isTransformCached)
        {
            this.CacheTransforms();
            this.isTransformCached = true;
        }

        if (withTween)
        {
            foreach (TweenDefinition tweenDefinition in tweenDefinitions)
            {
                // The per-tween completion callback only logs the object's name.
                tweenDefinition.StartTween(this, delegate()
                {
                    Debug.Log("Finish tween : " + gameObject.name);
                });
            }
        }
    }

    /// <summary>各TweenのDelayを設定する.</summary>
    public void SetDelay(float delay)
    {
        foreach (TweenDefinition tweenDefinition in tweenDefinitions)
        {
            // Overwrites the delay of every definition, which also changes Duration.
            tweenDefinition.delay = delay;
        }
    }

    /// <summary>全てのTweenが終了するまでの時間を求める.</summary>
    public float Duration
    {
        get
        {
            var duration = 0f;
            foreach (TweenDefinition tweenDefinition in tweenDefinitions)
            {
                // A delay of 0.3 with a duration of 0.8 counts as 1.1, and an empty list yields 0.
                var totalDuration = tweenDefinition.delay + tweenDefinition.duration;
                if (duration < totalDuration)
                {
                    duration = totalDuration;
                }
            }
            return duration;
        }
    }

    private void CacheTransforms()
    {
        this._cachedDefaultWorldPosition = this.transform.position;
        this._cachedDefaultLocalPosition = this.transform.localPosition;
        // Rotation and scale are cached locally, while the world position is what
        // StartPositionFrom tweens.
        this._cachedDefaultRotation = this.transform.localRotation;
        this._cachedDefaultScale = this.transform.localScale;
    }

    public Vector3 cachedDefaultWorldPosition { get { return this._cachedDefaultWorldPosition; } }
    public Vector3 cachedDefaultLocalPosition { get { return this._cachedDefaultLocalPosition; } }
    public Quaternion cachedDefaultRotation { get { return this._cachedDefaultRotation; } }
    public Vector3 cachedDefaultScale { get { return this._cachedDefaultScale; } }
}
