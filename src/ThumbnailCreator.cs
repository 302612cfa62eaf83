/*
 * Renders one square snapshot of each target GameObject with this object's camera, then packs the
 * snapshots into a dynamic atlas. Capture copies the target list and starts a coroutine that
 * shoots one target per frame once rendering has finished, removing each from the copy. After the
 * last target it builds the atlas, waits a frame, destroys its own GameObject and calls the
 * completion callback. ShootModel temporarily moves the target onto the Player layer and parents
 * the camera to the target's Head child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThumbnailCreator : MonoBehaviour
{
    public Vector3 Distance;
    public Vector3 Rotation;
    public Vector2 Size = new Vector2(256, 256);

    private List<GameObject> targets;
    private Action onCaptureCompleted;
    private List<Texture2D> textures;
    private int currentIndex;

    public void Capture(List<GameObject> targets, Action onCaptureCompleted)
    {
        textures = new List<Texture2D>();
        // Copied so that removing processed targets leaves the caller's list intact.
        this.targets = new List<GameObject>(targets);
        this.onCaptureCompleted = onCaptureCompleted;

        StartCoroutine(CaptureImpl());
    }

    private IEnumerator CaptureImpl()
    {
        currentIndex = 0;
        
        // An empty list skips the loop, so no atlas is built, the object is not destroyed and the
        // callback never fires.
        while (targets != null && targets.Count > 0)
        {
            // WaitForEndOfFrame lets the frame's normal rendering finish before the extra manual
            // render and ReadPixels.
            yield return new WaitForEndOfFrame();

            var retTexture = ShootModel(targets[0], currentIndex);
            retTexture.filterMode = FilterMode.Bilinear;
            textures.Add(retTexture);
            targets.RemoveAt(0);

            currentIndex++;

            if ( targets.Count <= 0 )
            {
                DynamicAtlas.Create(textures.ToArray(), ConstantAtlasName.PLAYR_THUMB, 512);
                yield return null;
                // Destroy takes effect at the end of the frame, so the callback below still runs.
                Destroy(gameObject);

                if (onCaptureCompleted != null)
                {
                    onCaptureCompleted();
                }
            }
        }
    }

    private Texture2D ShootModel(GameObject target, int index)
    {
        int recoveryLayer = target.layer;

        // Activated so the whole hierarchy renders.
        target.SetActiveRecursively(true);
        
        target.SetLayer(LayerMaskDef.Player);

        // The camera follows the Head child, so the fixed local pose below frames every target the
        // same way relative to its head.
        camera.transform.parent = WeaponUtils.FindChildByName(target.transform, "Head").transform;
        camera.transform.localPosition = new Vector3(-0.47f, 1.34f, 1.05f);
        camera.transform.localRotation = Quaternion.Euler(new Vector3(50f, 160f, 252.5f));
    
        RenderTexture rt = new RenderTexture((int)Size.x, (int)Size.y, 24);

        camera.targetTexture = rt;
        camera.Render();
        
        RenderTexture.active = rt;
        Texture2D image = new Texture2D((int)Size.x, (int)Size.y, TextureFormat.ARGB32, false);
        // Named with its capture order (0, 1, 2, ...) before going into the atlas.
        image.name = index.ToString();
        // ReadPixels copies from the active RenderTexture, which is why rt is made active first.
        image.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        image.Apply();

        camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        // Restores the original layer; the RenderTexture has been detached and released.
        target.SetLayer(recoveryLayer);

        return image;
    }
}
