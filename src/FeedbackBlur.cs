/*
 * Motion-blur style image effect that keeps an accumulation texture across frames. It blends each
 * frame with it through the effect material and copies the result back into the accumulator for
 * the next frame. It disables itself where render textures are unsupported.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/FeedBackBlur")]
[RequireComponent (typeof(Camera))]
[ExecuteInEditMode]
public class FeedbackBlur : ImageEffectBase {	
  public float blurAmount = 0.8f;
  public bool extraBlur = true;
  public float scale = 1.0f;
  RenderTexture accumTexture;

  protected override void Start()
  {
    if (!SystemInfo.supportsRenderTextures) {
      enabled = false;
      return;
    }
    base.Start();
  }

  protected override void OnDisable()
  {
    base.OnDisable();
    DestroyImmediate(accumTexture);
  }
    
  // Called by camera to apply image effect
  void OnRenderImage (RenderTexture source, RenderTexture destination) {
    // Recreated when missing or when the source size changes; the new texture is seeded with the
    // current frame, so the first blend has no stale content.
    if (accumTexture == null || accumTexture.width != source.width || accumTexture.height != source.height)
    {
      DestroyImmediate( accumTexture );
      accumTexture = new RenderTexture( source.width, source.height, 0 );
			accumTexture.hideFlags = HideFlags.HideAndDontSave;
      Graphics.Blit( source, accumTexture );
    }
		
    // Render the image using the feedback shader
    if (extraBlur) {
      // A quarter-size round trip softens the accumulator further by downsampling and then
      // upsampling.
      RenderTexture blurbuffer  = RenderTexture.GetTemporary(source.width/4, source.height/4, 0);      
      Graphics.Blit(accumTexture, blurbuffer);
      Graphics.Blit(blurbuffer, accumTexture);
      RenderTexture.ReleaseTemporary(blurbuffer);
    }
    // Clamped to at most 0.92, so _AccumOrig stays at least 0.08.
    blurAmount = Mathf.Clamp(blurAmount, 0.0f, 0.92f);
    material.SetTexture("_MainTex", accumTexture);
    material.SetFloat("_AccumOrig", 1.0f-blurAmount);
    // Scale 1.05 gives a texture scale of 0.95 and an offset of 0.025, zooming the accumulator
    // slightly around its centre.
    material.mainTextureScale = new Vector2(1.0f - (scale-1.0f), 1.0f - (scale-1.0f));
    material.mainTextureOffset = new Vector2((scale-1.0f)*0.5f, (scale-1.0f)*0.5f);

    Graphics.Blit(accumTexture, source, material);

    // Redraw the rendered image on the screen
    Graphics.Blit(source, destination);
    Graphics.Blit(source, accumTexture);
  }
}
