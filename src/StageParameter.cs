/*
 * Serializable stage settings that turn the MAP and LIGHT_MAP enum values into asset paths by
 * indexing fixed string tables with each enum's integer value. The enum values must therefore
 * match the array order: MAP value 5 gives the map_cave prefab path, and LIGHT_MAP value 0 gives
 * the map_cave lightmap path.
 */
using System;
using UnityEngine;


[System.Serializable]
public class StageParameter
{
    public MAP Map;                                                         // Map

    public LIGHT_MAP LightMap = 0;                                          // LightmapÇÉK½­
    /// <summary>
    /// The table has fourteen entries, indexed 0 to 13. Reading MapPath with a MAP value outside
    /// that range throws IndexOutOfRangeException, so a new map needs an entry here at the matching
    /// position.
    /// </summary>
    private readonly string[] MAP_PREFAB_PATH =
    {
        "Model/Map/map_plain/prefab/map_plain",               // 0
        "Model/Map/map_plain2/prefab/map_plain2",             // 1
        "Model/Map/map_plain3/prefab/map_plain3",             // 2

        "Model/Map/map_colosseum/prefab/map_colosseum",       // 3
        "Model/Map/map_colosseum2/prefab/map_colosseum2",     // 4

        "Model/Map/map_cave/prefab/map_cave",                 // 5
        "Model/Map/map_cave2/prefab/map_cave2",               // 6
        "Model/Map/map_cave3/prefab/map_cave3",               // 7

        "Model/Map/map_mountain/prefab/map_mountain",         // 8
        "Model/Map/map_mountain2/prefab/map_mountain2",       // 9

        "Model/Map/map_town/prefab/map_town",                 // 10
        "Model/Map/map_town2/prefab/map_town2",               // 11

        "Model/Map/map_lava/prefab/map_lava",                 // 12

        "Model/Map/map_lava/prefab/map_op",                 // 13
    };

    /// <summary>
    /// The lightmap table has its own order: map_cave is index 5 in the prefab table but index 0
    /// here, so the two enums cannot share values.
    /// </summary>
    private readonly string[] LIGHT_MAP_PATH =
    {
        "Model/Map/map_cave/Lightmap/map_cave_LightmapFar-0",       // 0
        "Model/Map/map_cave2/Lightmap/map_cave2_LightmapFar-0",     // 1
        "Model/Map/map_cave3/Lightmap/map_cave3_LightmapFar-0",     // 2
        "Model/Map/map_mountain/Lightmap/map_mountain_LightmapFar-0",   // 3
        "Model/Map/map_mountain2/Lightmap/map_mountain2_LightmapFar-0", // 4
        "Model/Map/map_op/Lightmap/map_op_LightmapFar-0",               // 5
    };
                                                                            


    public string MapPath
    {
        get
        {
            return MAP_PREFAB_PATH[(int)Map];
        }
    }

    public string LightMapPath
    {
        get
        {
            return LIGHT_MAP_PATH[(int)LightMap];
        }
    }
}
