using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places of the level buttons on the island maps, from the defaults file:
/// "level_positions": [ { "island_id": int, "positions": [ { "x": float, "y": float }, ... ] } ].
/// The i-th position is the button of the island's i-th level (level number i + 1). The key may be
/// missing; then no island has positions and the map keeps the places its prefab gives.
/// </summary>
public static class LevelPositionHelper
{
    private static Dictionary<int, Vector2[]> mPositionsByIsland = new Dictionary<int, Vector2[]>();

    /// <summary>
    /// Replaces all positions, so loading the defaults again leaves no stale islands.
    /// </summary>
    public static void PreparePositions(SimpleJSON.JSONNode root)
    {
        mPositionsByIsland.Clear();

        var islandsNode = root["level_positions"];
        for (int i = 0; i < islandsNode.Count; i++)
        {
            int islandId = islandsNode[i]["island_id"].AsInt;
            var positionsNode = islandsNode[i]["positions"];
            Vector2[] positions = new Vector2[positionsNode.Count];
            for (int j = 0; j < positions.Length; j++)
            {
                positions[j] = new Vector2(positionsNode[j]["x"].AsFloat, positionsNode[j]["y"].AsFloat);
            }
            mPositionsByIsland[islandId] = positions;
        }
    }
}
