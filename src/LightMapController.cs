/*
 * Swaps the far lightmap texture of the scene's first lightmap slot, using either the serialized
 * texture or one passed in.
 */
using UnityEngine;

public class LightMapController : MonoBehaviour
{
    [SerializeField]
    Texture2D m_FarLightMap;

    public void UpdateLightmap()
    {
        LightmapData[] lightmaps = LightmapSettings.lightmaps;
        // Needs at least one lightmap entry, or indexing 0 throws.
        lightmaps[0].lightmapFar = m_FarLightMap;
        // Assigning the array back applies the change; editing the fetched array alone does not.
        LightmapSettings.lightmaps = lightmaps;
    }

    public void UpdateLightmap(Texture2D farLightMap)
    {
        LightmapData[] lightmaps = LightmapSettings.lightmaps;
        lightmaps[0].lightmapFar = farLightMap;
        LightmapSettings.lightmaps = lightmaps;
    }

    public Texture2D FarLightMap
    {
        get { return m_FarLightMap; }
        set { m_FarLightMap = value; }
    }
}
