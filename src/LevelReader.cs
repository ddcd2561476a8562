/*
 * Loads a Tiled level from Resources under Levels/ and counts several kinds of tiles and chests in
 * it. The constructor zeroes the counters, reads the text asset and hands it to an X_UniTMX Map
 * whose load callback runs OnMapLoaded. OnMapLoaded reads the scores, fewestmoves and leveltype
 * map properties and scans chosen layers tile by tile. Only then does it pass this loader to the
 * supplied callback, so the public fields are complete from that call on. MatchLevelInfo holds the
 * same set of result fields in a serializable form.
 */
using X_UniTMX;
using UnityEngine;

public class MatchMapDataLoader
{
    private System.Action<MatchMapDataLoader> _readCompleteCallback;

    public int ResourseVeinsCount;
    public int RocksCount;
    public int GroundTilesCount;
    public int TreasureChestsCount;
    public bool IsGoldChest;
    public int CratesAndDirts;
    public LevelType LevelType;
    public ScoresData Scores;
    public int LevelNumber;
    public int FewestMoves;
 
    public MatchMapDataLoader(string levelName, System.Action<MatchMapDataLoader> readCompleteCallback, int levelNumber = -1)
    {
        this._readCompleteCallback = readCompleteCallback;
        this.ResourseVeinsCount = 0;
        this.RocksCount = 0;
        this.GroundTilesCount = 0;
        this.TreasureChestsCount = 0;
        this.CratesAndDirts = 0;
        // LevelNumber stays -1 when the caller gives none.
        this.LevelNumber = levelNumber;
        this.FewestMoves = 0;
        IsGoldChest = false;
        TextAsset mapAsset = Resources.Load<TextAsset>("Levels/" + levelName);
        Map tilesMap = new Map(mapAsset.name, mapAsset.text, true, 
                               (Map map) =>
                               {
                                   OnMapLoaded(map);
                               }
        );
    }

    void OnMapLoaded(X_UniTMX.Map map)
    {
        // Level type starts as Normal; only the exact strings cave and challenge change it.
        this.LevelType = LevelType.Normal;
        this.Scores = new ScoresData(map.GetPropertyAsInt("scores"));

        // FewestMoves stays 0 when the map lacks this property.
        if (map.HasProperty("fewestmoves"))
        {
            FewestMoves = map.GetPropertyAsInt("fewestmoves");
        }

        if (map.HasProperty("leveltype"))
        {
            var typeStr = map.GetPropertyAsString("leveltype");
            if (typeStr == "cave")
            {
                this.LevelType = LevelType.Cave;
            }
            else if(typeStr == "challenge")
            {
                this.LevelType = LevelType.Challenge;
            }
        }

        // Layers are matched by base name, so several layers sharing a name each add to the same
        // counter; the counters are only added to here, never reset.
        foreach (TileLayer layer in map.Layers)
        {
            if (layer.NameWithoutIndex == "Resource veins")
            {
                for (int x = 0; x < layer.Tiles.Width; x++)
                {
                    for (int y = 0; y < layer.Tiles.Height; y++)
                    {
                        // Null tiles are skipped; any tile with a veintype property counts,
                        // whatever its value.
                        Tile t = layer.Tiles[x, y];
                        if (t != null)
                        {
                            if (t.HasProperty("veintype"))
                            {
                                this.ResourseVeinsCount++;
                            }
                        }
                    }
                }
            }

            if (layer.NameWithoutIndex == "TreasureChests")
            {
                for (int x = 0; x < layer.Tiles.Width; x++)
                {
                    for (int y = 0; y < layer.Tiles.Height; y++)
                    {
                        Tile t = layer.Tiles[x, y];
                        if (t != null)
                        {
                            // Each tile with a ChestType counts as a chest; one goldenkey chest is
                            // enough to set IsGoldChest, and nothing here clears it again.
                            if (t.HasProperty("ChestType"))
                            {
                                this.TreasureChestsCount++;
                                if(t.GetPropertyAsString("ChestType") == "goldenkey")
                                {
                                    IsGoldChest = true;
                                }
                            }
                        }
                    }
                }
            }
            if (layer.NameWithoutIndex == "Items")
            {
                for (int x = 0; x < layer.Tiles.Width; x++)
                {
                    for (int y = 0; y < layer.Tiles.Height; y++)
                    {
                        Tile t = layer.Tiles[x, y];
                        if (t != null)
                        {
                            // RocksCount counts Items-layer tiles that carry an isRune property.
                            if (t.HasProperty("isRune"))
                            {
                                this.RocksCount++;
                            }
                        }
                    }
                }
            }

            // Ground tiles are dirt, grass or sand cells from both the Main and New layers; e.g.
            // three grass tiles in Main and two sand tiles in New give 5.
            if (layer.NameWithoutIndex == "Main" || layer.NameWithoutIndex == "New")
            {
                for (int x = 0; x < layer.Tiles.Width; x++)
                {
                    for (int y = 0; y < layer.Tiles.Height; y++)
                    {
                        Tile t = layer.Tiles[x, y];
                        if (t != null)
                        {
                            if (t.HasProperty("cell_type"))
                            {
                                string type = t.GetPropertyAsString("cell_type");
                                if (type == "dirt" || type == "grass" || type == "sand")
                                {
                                    this.GroundTilesCount++;
                                }
                            }
                        }
                    }
                }
            }

            if (layer.NameWithoutIndex == "Blockers")
            {
                for (int x = 0; x < layer.Tiles.Width; x++)
                {
                    for (int y = 0; y < layer.Tiles.Height; y++)
                    {
                        Tile t = layer.Tiles[x, y];
                        if (t != null)
                        {
                            if (t.HasProperty("cell_type"))
                            {
                                string type = t.GetPropertyAsString("cell_type");
                                // Crates and ground and topground blockers all go into one shared
                                // total.
                                if (type == "crate" || type == "ground" || type == "topground")
                                {
                                    this.CratesAndDirts++;
                                }
                            }
                        }
                    }
                }
            }
        }

        _readCompleteCallback(this);
    }
}

/// <summary>
/// Mirrors MatchMapDataLoader's result fields in a form Unity can serialize, without any loading
/// logic.
/// </summary>
[System.Serializable]
public class MatchLevelInfo
{
    public int ResourseVeinsCount;
    public int RocksCount;
    public int GroundTilesCount;
    public bool IsGoldChest;
    public int TreasureChestsCount;
    public int CratesAndDirts;
    public LevelType LevelType;
    public ScoresData Scores;
    public int LevelNumber;
    public int FewestMoves;
}
