/*
 * Fills each mesh's second UV channel with one constant per vertex, then calls Commit. Gray scale
 * writes a fixed U, and the intensity setters write a clamped intensity into both U and V.
 */
using UnityEngine;

public static class EX2DExtension {


    /// <summary>
    /// U written to every vertex when gray scale is on.
    /// </summary>
    static readonly float grayScaleU = -10000f;
    /// <summary>
    /// Never assigned, so it holds 0 and turning gray scale off writes (0, 0).
    /// </summary>
    static readonly float nonGrayScaleU;
    /// <summary>
    /// gray scaleを使うかどうか。
    /// </summary>
    /// <param name="s">The sprite.</param>
    /// <param name="active">If set to <c>true</c> active.</param>
    public static void SetActiveGrayScale(this exPlane s, bool active)
    {
        // One entry per existing UV, so uv2 matches uv in length.
        var nx = new Vector2[s.meshFilter.mesh.uv.Length];
        for (var i = 0; i < nx.Length; i++ ) {
            if (active ) {
                nx[i] = new Vector2(grayScaleU, 0);
            } else {
                nx[i] = new Vector2(nonGrayScaleU, 0);
            }
        }

        s.meshFilter.mesh.uv2 = nx;
        s.Commit();
    }



    /// <summary>
    /// 全ての頂点の強度を決める
    /// </summary>
    /// <param name="intensity">Intensity.</param>
    public static void SetFontIntensity(this exSpriteFont f, float intensity)
    {
        // Negative input becomes 0, so -0.5 writes (0, 0) to every vertex and 2 writes (2, 2).
        intensity = Mathf.Max (intensity, 0);
        var num = f.meshFilter.mesh.uv.Length;
        var nx = new Vector2[num];
        for (var i = 0; i < num; i++ ) {
            nx[i] = new Vector2(intensity, intensity);
        }
        f.meshFilter.mesh.uv2 = nx;
        f.Commit();
    }

    /// <summary>
    /// Same steps as the font version, for a sprite mesh.
    /// </summary>
    public static void SetSpriteIntensity(this exSprite f, float intensity)
    {
        intensity = Mathf.Max (intensity, 0);
        var num = f.meshFilter.mesh.uv.Length;
        var nx = new Vector2[num];
        for (var i = 0; i < num; i++ ) {
            nx[i] = new Vector2(intensity, intensity);
        }
        f.meshFilter.mesh.uv2 = nx;
        f.Commit();
    }
}
