/*
 * Asset holding a set of lightmap bake settings as plain public fields, with no logic of its own;
 * the values are only stored here for code that reads the asset.
 */
using System;
using UnityEngine;

[Serializable]
public class LightMapParam : ScriptableObject
{
    /// <summary>
    /// Numbered explicitly so High is 0, the default value of m_Quality on a new asset.
    /// </summary>
    public enum LightmapBakeQuality
    {
        High = 0,
        Low = 1
    }
    public float m_AoAmount;
    public float m_AoContrast;
    public float m_AoMaxDistance;
    public float m_BounceBoost;
    public float m_BounceIntensity;
    public int m_Bounces;
    public float m_FinalGatherContrastThreshold;
    public float m_FinalGatherGradientThreshold;
    public int m_FinalGatherInterpolationPoints;
    public int m_FinalGatherRays;
    public float m_LastUsedResolution;
    public bool m_LockAtlas;
    public int m_MaxAtlasHeight;
    public int m_MaxAtlasWidth;
    public int m_Padding;
    public LightMapParam.LightmapBakeQuality m_Quality;
    public float m_Resolution;
    public Color m_SkyLightColor;
    public float m_SkyLightIntensity;
    public bool m_TextureCompression;
}
