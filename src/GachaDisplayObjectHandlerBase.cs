/*
 * Activates this object and reveals every listed display object, either at once or through each
 * object's Appear tween. With animation, onFinished runs after the longest tween duration;
 * popupTweenCenterPosition is handed to each object first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>ガチャ演出用の、出現オブジェクトを操作するクラスの基底</summary>
public class GachaDisplayObjectHandlerBase : MonoBehaviour
{
    [SerializeField] protected List<GachaShowCaseDisplayObject> displayObjects;

    private Transform popupTweenCenterPosition;

    /// <summary>
    /// With withAnimation set but the object inactive in the hierarchy, for example under an
    /// inactive parent, no coroutine starts and onFinished is never called.
    /// </summary>
    public void StartOpen(Action onFinished, bool withAnimation = true)
    {
        gameObject.SetActive(true);

        // 演出指定あり、かつ、アクティブなら、演出有り
        if (withAnimation)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(OpeningAnimation(onFinished));
            }
        }
        else
        {
            // いきなり表示
            foreach (var obj in displayObjects)
            {
                obj.Appear(false);
            }

            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    /// <summary>
    /// Waits for the longest Duration, not their sum. Example: durations 0.3 s and 0.5 s give a 0.5
    /// s wait.
    /// </summary>
    private IEnumerator OpeningAnimation(Action onFinished)
    {
        var totalDuration = 0f;
        foreach (var obj in displayObjects)
        {
            obj.tweenCenterPosition = popupTweenCenterPosition;
            obj.Appear(true);
            if (obj.Duration > totalDuration)
            {
                totalDuration = obj.Duration;
            }
        }

        yield return new WaitForSeconds(totalDuration);

        if (onFinished != null)
        {
            onFinished();
        }

        yield break;
    }

    public void SetPopupTweenCenter(Transform center)
    {
        popupTweenCenterPosition = center;
    }
}
