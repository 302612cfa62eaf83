/*
 * Runs a vertical wipe over the renderers found under this object. It swaps their shaders for a
 * wipe shader, then a coroutine moves a 0 to 1 threshold each frame and pushes start, end and
 * threshold values to the renderers through a property block, while a border effect follows the
 * moving edge. When the threshold passes its limit, or OnStop is called, the original shaders come
 * back, the effect is destroyed and a one-shot callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WipeEffector : MonoBehaviour
{
    private bool initialized = false;

    [SerializeField] private Shader wipeShader; // The Wipe's Shader

    [SerializeField] private bool reverse = true;
    [SerializeField] private float wipeSpeed = 0.64f; // The Wipe Speed
    [SerializeField] private GameObject wipeEffect; // The Wipe's Effect Obj
    private string effect_path = "Effects/wipe_eff";

    /// <summary>
    /// Holds the original shader for each Material instance, recorded on the first swap only, so a
    /// later swap never stores the wipe shader as an original.
    /// </summary>
    private Dictionary<Material, Shader> prevShader = new Dictionary<Material, Shader>();
    private Animator[] modelAnimators;
    private ParticleSystem[] modelParticles;
    private SkinnedMeshRenderer[] modelMeshRenderers;
    private Renderer[] modelRenderers;

    private float startOffset;
    private float endOffset;
    /// <summary>
    /// Sets wipe progress: 0 puts the border at StartPoint and 1 at EndPoint. It ends slightly past
    /// its limit, because the last step is added before the loop check.
    /// </summary>
    private float threadshold;

    private System.Action onComplete = null;

    public void Initialize()
    {
        if (initialized == false)
        {
            // Replaces any shader assigned in the inspector with the one found by name.
            wipeShader = Shader.Find("WipeShader");

            // SkinnedMeshRenderer derives from Renderer, so skinned meshes also land in
            // modelRenderers and are visited by both loops wherever the two arrays are walked.
            modelMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            modelRenderers = GetComponentsInChildren<Renderer>();
            modelAnimators = GetComponentsInChildren<Animator>();
            modelParticles = GetComponentsInChildren<ParticleSystem>();

            LoadWipeEffect();

            initialized = true;
        }
    }

    private void LoadWipeEffect()
    {
        // The call below drops any effect assigned in the inspector, so WipeStart creates its own
        // instance through the manager.
        Singleton<EffectManager>.I.LoadEffect(effect_path, 5);
        SetActiveWipeEffect(false);
    }

    private void ReplaceShader(bool isWipe)
    {
        foreach (var mc in modelMeshRenderers)
        {
            foreach (var m in mc.materials)
            {
                if (isWipe)
                {
                    if (!prevShader.ContainsKey(m))
                        prevShader.Add(m, m.shader);
                    m.shader = wipeShader;
                }
                else // return
                {
                    Shader output = new Shader();
                    // A material with no recorded entry keeps its current shader.
                    if (prevShader.TryGetValue(m, out output))
                    {
                        m.shader = output;
                    }
                }
            }
        }

        foreach (Renderer r in modelRenderers)
        {
            // Renderers on particle-system objects keep their own shaders.
            if (r.gameObject.GetComponent<ParticleSystem>() == null)
            {
                foreach (var m in r.materials)
                {
                    if (isWipe)
                    {
                        if (!prevShader.ContainsKey(m))
                            prevShader.Add(m, m.shader);
                        m.shader = wipeShader;
                    }
                    else // return
                    {
                        Shader output = new Shader();
                        if (prevShader.TryGetValue(m, out output))
                        {
                            m.shader = output;
                        }
                    }
                }
            }
        }
    }

    public void WipeStart(bool isShow, System.Action onComplete = null)
    {
        if (!initialized)
            Initialize();

        // Finishes any running wipe first, so its callback fires and its shaders are restored
        // before the new swap records originals. Initialize must come before this, because
        // ReplaceShader walks the cached arrays without null checks.
        OnStop();
        this.onComplete = onComplete;
        SetMeshBounds();
        SetActiveWipeEffect(true);
        ReplaceShader(true);

        System.Func<float, bool> checkFunc;
        System.Func<float> updateFunc;
        if (isShow)
        {
            threadshold = 1f;
            checkFunc = val => val > 0f;
            // The step uses fixedDeltaTime but the routine advances once per frame, so every frame
            // moves the same amount. With speed 0.64 and 0.02 that is 0.0128 per frame, which
            // takes 79 frames to pass 1.
            updateFunc = () => -wipeSpeed * Time.fixedDeltaTime;
        }
        else
        {
            threadshold = 0f;
            checkFunc = val => val < 1f;
            updateFunc = () => wipeSpeed * Time.fixedDeltaTime;
        }

        StartCoroutine(WipeRoutine(checkFunc, updateFunc));
    }

    private void SetShaderParam()
    {
        // A fresh block replaces each renderer's whole block, so other properties set by block on
        // these renderers are dropped.
        MaterialPropertyBlock pb = new MaterialPropertyBlock();
        pb.AddVector("_StartPos", StartPoint);
        pb.AddVector("_EndPos", EndPoint);
        pb.AddFloat("_Threadshold", threadshold);
        UpdatePropertyBlocks(pb);
    }

    private void UpdatePropertyBlocks(MaterialPropertyBlock pb)
    {
        if (modelMeshRenderers != null)
        {
            foreach (var mc in modelMeshRenderers)
            {
                mc.SetPropertyBlock(pb);
            }
        }

        if (modelRenderers != null)
        {
            foreach (var r in modelRenderers)
            {
                r.SetPropertyBlock(pb);
            }
        }
    }

    private void SetActiveModelDynamics(bool active)
    {
        if (modelAnimators != null)
        {
            foreach (var a in modelAnimators)
            {
                if (active)
                    a.StopPlayback();
                else
                    a.StartPlayback();
            }
        }

        if (modelParticles != null)
        {
            foreach (var p in modelParticles)
            {
                if (active)
                    p.Play();
                else
                {
                    p.Stop();
                    p.Clear();
                }
            }
        }
    }

    private void SetActiveWipeEffect(bool active)
    {
        if (active && wipeEffect == null)
        {
            wipeEffect = Singleton<EffectManager>.I.CreateEffect(effect_path).gameObject;
        }
        else if (!active && wipeEffect != null)
        {
            Singleton<EffectManager>.I.DestroyEffect(wipeEffect.GetComponent<EffectBase>());
            wipeEffect = null;
        }
    }

    private void SetMeshBounds()
    {
        // Reverse runs from the transform up to the model top; otherwise it runs from the top down
        // to the transform.
        if (reverse) // 가시화 된 상태에서 시작
        {
            endOffset = GetHighestHeight();
            startOffset = 0f;
        }
        else // 실루엣 상태에서 시작
        {
            startOffset = GetHighestHeight();
            endOffset = 0f;
        }
    }

    private float GetHighestHeight()
    {
        // Because this starts at the transform's height, a model lying entirely below the transform
        // reports a height of 0.
        float height = transform.position.y;
        if (modelMeshRenderers != null)
        {
            foreach (var mc in modelMeshRenderers)
            {
                if (height < mc.bounds.max.y)
                    height = mc.bounds.max.y;
            }
        }

        if (modelRenderers != null)
        {
            foreach (var r in modelRenderers)
            {
                if (height < r.bounds.max.y)
                    height = r.bounds.max.y;
            }
        }

        // For example, a transform at y 2 and a highest bound at y 3.5 give 1.5.
        return height - transform.position.y;
    }

    /// <summary>
    /// 실시간으로 Wipe 진행 Coroutine
    /// </summary>
    private IEnumerator WipeRoutine(System.Func<float, bool> checkFunc, System.Func<float> updateFunc)
    {
        while (checkFunc(threadshold))
        {
            threadshold += updateFunc();

            if (wipeEffect != null)
                wipeEffect.transform.position = BorderPoint;

            SetShaderParam();

            yield return null;
        }

        OnCompleteWipe();
    }

    private void OnCompleteWipe()
    {
        SetActiveWipeEffect(false);
        ReplaceShader(false);

        // Pushes the far end 100 units along transform.up, so the final block sent below spans
        // well beyond the measured height.
        if (reverse)
            endOffset = 100f;
        else
            startOffset = 100f;

        SetShaderParam();

        if (onComplete != null)
        {
            // The field is cleared before the call, so a callback that starts another wipe keeps
            // its new onComplete. Clearing it also means the callback runs once, even when OnStop
            // reaches this method again.
            System.Action callback = onComplete;
            onComplete = null;
            callback();
        }
    }

    /// <summary>
    /// 강제 완료
    /// </summary>
    public void OnStop()
    {
        // This still runs when no wipe is active, restoring shaders and resending the final
        // parameters.
        StopAllCoroutines();
        OnCompleteWipe();
    }

    private Vector3 StartPoint
    {
        get { return transform.position + transform.up * startOffset; }
    }

    private Vector3 EndPoint
    {
        get { return transform.position + transform.up * endOffset; }
    }

    private Vector3 BorderPoint
    {
        get
        {
            // Gives a linear interpolation between the two points. For example, offsets 0 and 1.5
            // with threshold 0.5 put the border 0.75 units along transform.up.
            return ((EndPoint - StartPoint) * threadshold) + StartPoint;
        }
    }
}
