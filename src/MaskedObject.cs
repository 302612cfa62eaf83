/*
 * Moves every material under this object to a fixed render queue and swaps every child TextMesh's
 * shader to a custom text shader, remembering the originals per material and per TextMesh. Disable
 * restores only what is still found among the children, while RestoreAll restores every recorded
 * entry. Both forget what they restore, so a later Enable records afresh. Awake enables at start
 * and OnDestroy disables.
 */
using System.Collections.Generic;
using UnityEngine;


public class MaskedObject : MonoBehaviour
{
    const int renderQueueForMask = 3010;

    Dictionary<Material, int> defaultRenderQueueDic;
    Dictionary<TextMesh, Shader> defaultShaderDic;

    protected void Awake()
    {
        // Enable relies on both dictionaries, so they must exist before it runs.
        this.defaultRenderQueueDic = new Dictionary<Material, int>();
        this.defaultShaderDic = new Dictionary<TextMesh, Shader>();

        this.Enable();
    }

    public void Enable()
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            foreach (Material material in r.materials)
            {
                // Records only the first value seen, so calling Enable twice doesn't overwrite the
                // original queue with the masking one.
                if (!this.defaultRenderQueueDic.ContainsKey(material))
                {
                    this.defaultRenderQueueDic[material] = material.renderQueue;
                }
                material.renderQueue = MaskedObject.renderQueueForMask;
            }
        }

        TextMesh[] texts = gameObject.GetComponentsInChildren<TextMesh>();
        foreach (TextMesh t in texts)
        {
            if (!this.defaultShaderDic.ContainsKey(t))
            {
                this.defaultShaderDic[t] = t.renderer.material.shader;
            }
            // Shader.Find looks the shader up by name on every call.
            t.renderer.material.shader = Shader.Find("GUI/Custom Text Shader");
        }
    }

    public void Disable()
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            foreach (Material material in r.materials)
            {
                if (this.defaultRenderQueueDic.ContainsKey(material))
                {
                    material.renderQueue = this.defaultRenderQueueDic[material];
                    // Removing the entry lets a later Enable capture the current queue as the new
                    // original.
                    this.defaultRenderQueueDic.Remove(material);
                }
            }
        }

        TextMesh[] texts = gameObject.GetComponentsInChildren<TextMesh>();
        foreach (TextMesh t in texts)
        {
            if (this.defaultShaderDic.ContainsKey(t))
            {
                t.renderer.material.shader = this.defaultShaderDic[t];
                this.defaultShaderDic.Remove(t);
            }
        }
    }

    public void RestoreAll()
    {
        // Unlike Disable, this also restores materials and texts no longer under this object.
        foreach (KeyValuePair<Material, int> kvp in this.defaultRenderQueueDic)
        {
            kvp.Key.renderQueue = kvp.Value;
        }
        this.defaultRenderQueueDic.Clear();

        foreach (KeyValuePair<TextMesh, Shader> kvp in this.defaultShaderDic)
        {
            kvp.Key.renderer.material.shader = kvp.Value;
        }
        this.defaultShaderDic.Clear();
    }

    void OnDestroy()
    {
        this.Disable();
    }
}
