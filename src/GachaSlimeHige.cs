/*
 * Drives one animated child found by name: Wait, RunIn and Idle activate this object and play its
 * "wait", "jump" and "idle" clips. OnDestroy unloads the prefabs held by child PrefabLocators.
 */
using UnityEngine;
using System.Collections;

public class GachaSlimeHige : GachaDisplayObjectHandlerBase
{
    private Animation _slimeAnimation;

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Wait()
    {
        this.gameObject.SetActive(true);
        this.slimeAnimation.Play("wait");
    }

    public IEnumerator RunIn()
    {
        this.gameObject.SetActive(true);
        // A caller yielding on RunIn resumes only after the jump coroutine ends.
        yield return StartCoroutine(UIAnimationHelper.PlayAnimationCoroutine(this.slimeAnimation, "jump", null, null));
    }

    public void Idle()
    {
        this.gameObject.SetActive(true);
        this.StartCoroutine(this.WaitToIdle());
    }

    private IEnumerator WaitToIdle()
    {
        // Already idling, so the clip is not restarted.
        if (this.slimeAnimation.IsPlaying("idle"))
        {
            yield break;
        }

        // Lets the clip that is playing finish before switching to idle.
        while (this.slimeAnimation.isPlaying)
        {
            yield return null;
        }

        this.slimeAnimation.Play("idle");
    }

    private void OnDestroy()
    {
        // Includes inactive children.
        PrefabLocator[] locators = GetComponentsInChildren<PrefabLocator>(true);
        foreach (PrefabLocator locator in locators)
        {
            locator.ForceUnloadPrefab();
        }
    }

    private Animation slimeAnimation
    {
        get
        {
            // A failed search leaves the field null, so the next access searches again.
            if (this._slimeAnimation != null)
            {
                return this._slimeAnimation;
            }
            this._slimeAnimation = this.GetAnimation("gacha_treasurebox00(Clone)");
            return this._slimeAnimation;
        }
    }

    private Animation GetAnimation(string objName)
    {
        var anim = UITransformHelper.FindRecursively<Animation>(this.transform, objName);

        if (anim == null)
        {
            Debug.LogError("[GachaSlimeHige] Can't find " + objName);
        }

        return anim;
    }
}
