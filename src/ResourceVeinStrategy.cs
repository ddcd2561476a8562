/*
 * Board strategy: resource veins, which give resources as chips are matched beside them until
 * they are depleted. OnInit reads the level's "Resource veins" layer: a tile with a veintype
 * property (food, wood, stone) starts a vein, which covers the layer's tiles joined to it and
 * holds the layer's capacity property (DEFAULT_CAPACITY without one) in portions. Vein cells hold
 * no chips. Each vein counts for the badge. A match or blow beside a vein (BVT_CheckCrate) takes a
 * portion: GIVE_AMOUNT of its resource (BVT_ReceiveResource, OnResourceVeinGiveResource) and a
 * shake. An empty vein is counted depleted (OnResourceVeinDepleted) and its cells become normal
 * ones that chips fill. The cheat depletes the first vein left.
 */
using System.Collections.Generic;
using UnityEngine;
using X_UniTMX;

/// <summary>
/// OnInit gives each vein an Id equal to its index in ResourceVeinsData. After that, board events
/// drive the veins through OnSetValue: a side check finds neighbouring veins with VeinAt, and Take
/// spends one portion from each. The _hit set is emptied on every Update, so each vein gives at
/// most one portion between updates, however many side checks reach it.
/// </summary>
public class ResourceVeinStrategy : IBoardStrategy
{
    public const string LAYER_RESOURCE_VEINS = "Resource veins";
    public const int DEFAULT_CAPACITY = 5;
    public const int GIVE_AMOUNT = 10;
    private const float SHAKE_STRENGTH = 0.03f;
    private const float SHAKE_TIME = 0.3f;

    /// <summary>
    /// These are the right, left, up and down offsets, so diagonal neighbours never take from a
    /// vein. For example, a match at (3,4) checks (4,4), (2,4), (3,5) and (3,3).
    /// </summary>
    private static readonly BoardPos[] SIDES = { new BoardPos(1, 0), new BoardPos(-1, 0), new BoardPos(0, 1), new BoardPos(0, -1) };

    /// <summary>
    /// Holds the veins that have given a portion since the last Update, so a cascade with several
    /// matched cells beside one vein takes only one portion.
    /// </summary>
    private HashSet<ResourceVein> _hit;

    public ResourceVeinStrategy()
    {
        _hit = new HashSet<ResourceVein>();
    }

    public void OnInit(MatchBoard board)
    {
        _hit.Clear();
        MatchBoardData data = board.MatchBoardData;
        foreach (Layer layer in board.MapData.Layers)
        {
            TileLayer tiles = layer as TileLayer;
            // A layer is read if either of its name forms equals LAYER_RESOURCE_VEINS; other
            // layers, and layers that are not tile layers, are skipped.
            if (tiles == null || (tiles.NameWithoutIndex != LAYER_RESOURCE_VEINS && tiles.Name != LAYER_RESOURCE_VEINS))
            {
                continue;
            }
            int capacity = tiles.HasProperty("capacity") ? tiles.GetPropertyAsInt("capacity") : DEFAULT_CAPACITY;
            // Tiles already grouped into a vein are marked here, so the row-order scan starts a
            // new vein only at a veintype tile not yet seen.
            bool[,] seen = new bool[tiles.Width, tiles.Height];
            for (int y = 0; y < tiles.Height; y++)
            {
                for (int x = 0; x < tiles.Width; x++)
                {
                    Tile t = tiles.Tiles[x, y];
                    if (t == null || seen[x, y] || !t.HasProperty("veintype"))
                    {
                        continue;
                    }
                    ResourceVein vein = new ResourceVein();
                    // SaveLoadStrategy saves and restores capacities by position in
                    // ResourceVeinsData, so it depends on this Id order.
                    vein.Id = data.ResourceVeinsData.Count;
                    vein.Type = ParseType(t.GetPropertyAsString("veintype"));
                    vein.Pos = new BoardPos(x, y);
                    // A capacity of 0 or below still gives one portion; for example, -3 becomes 1.
                    vein.Capacity = Mathf.Max(1, capacity);
                    vein.Flipped = t.FlippedHorizontally;
                    foreach (BoardPos pos in TreasureChestStrategy.LayerGroup(tiles, x, y, seen))
                    {
                        Cell cell = board.GetCell(pos);
                        if (cell == null)
                        {
                            continue;
                        }
                        // Each vein cell is turned off and emptied, so it holds no chip until the
                        // vein is depleted.
                        cell.CellType = CellType.CT_ResourceVein;
                        cell.Enabled = false;
                        cell.RemoveChip();
                        vein.Cells.Add(cell);
                        // The vein takes its area from the first of its cells that has one. The
                        // area badge count below is skipped when AreaData has no entry for the
                        // vein's AreaIndex.
                        if (vein.AreaIndex < 0 && cell.AreaIndex >= 0)
                        {
                            vein.AreaIndex = cell.AreaIndex;
                        }
                    }
                    data.ResourceVeinsData.Add(vein);
                    data.BadgeStatistic.ResourceVeinsTotal++;
                    if (data.AreaData.ContainsKey(vein.AreaIndex))
                    {
                        data.AreaData[vein.AreaIndex].BadgeStatistic.ResourceVeinsTotal++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The match is exact and case-sensitive: any text other than "wood" or "stone", such as "Wood"
    /// or an empty value, gives Food.
    /// </summary>
    public static ResourceType ParseType(string name)
    {
        if (name == "wood")
        {
            return ResourceType.Wood;
        }
        if (name == "stone")
        {
            return ResourceType.Stone;
        }
        return ResourceType.Food;
    }

    public void OnUnInit()
    {
        _hit.Clear();
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _hit.Clear();
    }

    /// <summary>
    /// Does a linear search over every cell of every vein. The first vein that lists the position
    /// is returned, and null means there is no vein there.
    /// </summary>
    private static ResourceVein VeinAt(MatchBoard board, BoardPos pos)
    {
        foreach (ResourceVein vein in board.MatchBoardData.ResourceVeinsData)
        {
            foreach (Cell cell in vein.Cells)
            {
                if (cell.BoardPos == pos)
                {
                    return vein;
                }
            }
        }
        return null;
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // Each side is checked on its own, so a match beside two veins takes from both. An empty
        // vein, or one already hit since the last Update, is passed over.
        if (type == BoardValueType.BVT_CheckCrate)
        {
            foreach (BoardPos side in SIDES)
            {
                ResourceVein vein = VeinAt(board, boardPos + side);
                if (vein != null && !vein.IsEmpty() && !_hit.Contains(vein))
                {
                    _hit.Add(vein);
                    Take(board, vein);
                }
            }
        }
        else if (type == BoardValueType.BVT_DepleteVeinByCheat)
        {
            // Drains only the first vein that still holds portions, one portion at a time, so
            // rewards, shakes and events fire as in play. With capacity 5 that is five rewards of
            // GIVE_AMOUNT, 50 in all.
            foreach (ResourceVein vein in board.MatchBoardData.ResourceVeinsData)
            {
                if (!vein.IsEmpty())
                {
                    while (!vein.IsEmpty())
                    {
                        Take(board, vein);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Capacity falls before the reward is given, so a vein with one portion left gives it and is
    /// depleted in the same call.
    /// </summary>
    private static void Take(MatchBoard board, ResourceVein vein)
    {
        vein.Capacity--;
        board.SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)vein.Type, GIVE_AMOUNT, vein.Pos);
        if (board.BoardShaker != null)
        {
            board.BoardShaker.ShakeBoard(SHAKE_STRENGTH, SHAKE_TIME);
        }

        EventData eData = new EventData("OnResourceVeinGiveResource");
        eData.Data["type"] = (int)vein.Type;
        eData.Data["count"] = GIVE_AMOUNT;
        eData.Data["veinId"] = vein.Id;
        Singleton<GameManager>.Instance.EventManager.CallOnResourceVeinGiveResource(eData);

        // Only the call that empties the vein reaches the depletion steps, so a vein is counted
        // depleted once.
        if (!vein.IsEmpty())
        {
            return;
        }

        MatchBoardData data = board.MatchBoardData;
        data.BadgeStatistic.ResourceVeinsDepleted++;
        if (data.AreaData.ContainsKey(vein.AreaIndex))
        {
            data.AreaData[vein.AreaIndex].BadgeStatistic.ResourceVeinsDepleted++;
        }
        foreach (Cell cell in vein.Cells)
        {
            cell.CellType = CellType.CT_Normal;
            // Cells outside any area stay disabled after depletion.
            cell.Enabled = cell.AreaIndex >= 0;
            cell.UpdateTileObject();
        }
        MusicManager.playSound("vein_depleted");

        EventData depleted = new EventData("OnResourceVeinDepleted");
        depleted.Data["veinId"] = vein.Id;
        Singleton<GameManager>.Instance.EventManager.CallOnResourceVeinDepleted(depleted);
        // Any negative area index is passed as -1. The refresh lets chips fill the freed cells.
        board.SetMustRefresh(vein.AreaIndex >= 0 ? vein.AreaIndex : -1, RefreshType.RT_Normal);
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
