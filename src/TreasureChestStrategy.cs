/*
 * Board strategy: treasure chests, opened with silver or golden keys. OnInit reads the level's
 * TreasureChests layer: a tile with a ChestType property (silverkey, goldenkey) starts a chest
 * (CA_TC_Start, where BoardItemsStrategy puts its treasure), which covers the layer's tiles joined
 * to it. Chest cells hold no chips until it opens. Each chest counts for the badge. A click on a
 * closed chest shows the chest popup; using a key from it (OnChestKeyUsedEvent) spends the key,
 * hands out the treasure (BVT_CollectItem), counts the chest opened and turns its cells into
 * normal ones that chips fill (BVT_UnlockTreasureChest). The cheat opens the first closed chest.
 */
using System.Collections.Generic;
using UnityEngine;
using X_UniTMX;

/// <summary>
/// Holds the board from OnInit to OnUnInit so the key event, which carries no board, can reach it;
/// OnUnInit drops it and unsubscribes, and the handler then does nothing. OnInit turns each joined
/// group of the TreasureChests layer into one TreasureChest appended to
/// MatchBoardData.TreasureChestsData, whose list index is its Id. A click looks the chest up by
/// cell, and the popup's answer comes back as OnChestKeyUsedEvent with that Id. Open is shared by
/// the key path and the cheat, and only it counts opened chests and gives the cells back to play.
/// </summary>
public class TreasureChestStrategy : IBoardStrategy
{
    public const string LAYER_TREASURE_CHESTS = "TreasureChests";

    private MatchBoard _board;

    public TreasureChestStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        EventManager.OnChestKeyUsedEvent += OnChestKeyUsed;

        MatchBoardData data = board.MatchBoardData;
        foreach (Layer layer in board.MapData.Layers)
        {
            TileLayer tiles = layer as TileLayer;
            if (tiles == null || (tiles.NameWithoutIndex != LAYER_TREASURE_CHESTS && tiles.Name != LAYER_TREASURE_CHESTS))
            {
                continue;
            }
            // Shared by every group in the layer, so each tile joins one chest only; a ChestType
            // tile inside a group already found is skipped, and the chest takes its type and start
            // position from the group's first ChestType tile in row-by-row order.
            bool[,] seen = new bool[tiles.Width, tiles.Height];
            for (int y = 0; y < tiles.Height; y++)
            {
                for (int x = 0; x < tiles.Width; x++)
                {
                    Tile t = tiles.Tiles[x, y];
                    if (t == null || seen[x, y] || !t.HasProperty("ChestType"))
                    {
                        continue;
                    }
                    TreasureChest chest = new TreasureChest();
                    // The Id is the index the chest is about to get, so the first chest gets 0 and
                    // the third gets 2; OnChestKeyUsed relies on this to index the list directly.
                    chest.Id = data.TreasureChestsData.Count;
                    // Any ChestType value other than "goldenkey" gives a silver chest.
                    chest.Type = t.GetPropertyAsString("ChestType") == "goldenkey" ? TreasureChestType.TCT_ItemGold : TreasureChestType.TCT_ItemSilver;
                    chest.Pos = new BoardPos(x, y);
                    chest.Flipped = t.FlippedHorizontally;
                    foreach (BoardPos pos in LayerGroup(tiles, x, y, seen))
                    {
                        Cell cell = board.GetCell(pos);
                        // A layer tile with no board cell stays in the group's seen marks but adds
                        // nothing to the chest.
                        if (cell == null)
                        {
                            continue;
                        }
                        cell.CellType = CellType.CT_TreasureChest;
                        cell.Enabled = false;
                        cell.RemoveChip();
                        chest.Cells.Add(cell);
                        // The chest takes its area from the first cell in group order with an area
                        // index of 0 or more, and keeps it after that.
                        if (chest.AreaIndex < 0 && cell.AreaIndex >= 0)
                        {
                            chest.AreaIndex = cell.AreaIndex;
                        }
                    }
                    Cell start = board.GetCell(chest.Pos);
                    if (start != null)
                    {
                        start.TileAttributes.AddAttr(CellAttribute.CA_TC_Start);
                    }
                    data.TreasureChestsData.Add(chest);
                    data.BadgeStatistic.TrasureChestsTotal++;
                    // The area's own total is counted only when that area has data, so a chest
                    // with no known area counts toward the board total only.
                    if (data.AreaData.ContainsKey(chest.AreaIndex))
                    {
                        data.AreaData[chest.AreaIndex].BadgeStatistic.TrasureChestsTotal++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The layer's tiles joined (side by side) to the one at x, y, marked in seen.
    /// </summary>
    public static List<BoardPos> LayerGroup(TileLayer tiles, int x, int y, bool[,] seen)
    {
        // Depth-first flood fill over the four side neighbours, using a stack instead of
        // recursion. Any non-null tile joins, whether or not it has ChestType. For example, tiles
        // at (0,0), (1,0) and (1,1) make one group of three, while a tile at (2,2), touching only
        // diagonally, stays out. The caller must pass a position inside the layer that is not yet
        // seen.
        List<BoardPos> group = new List<BoardPos>();
        Stack<BoardPos> open = new Stack<BoardPos>();
        open.Push(new BoardPos(x, y));
        seen[x, y] = true;
        while (open.Count > 0)
        {
            BoardPos p = open.Pop();
            group.Add(p);
            BoardPos[] next = { new BoardPos(p.x + 1, p.y), new BoardPos(p.x - 1, p.y), new BoardPos(p.x, p.y + 1), new BoardPos(p.x, p.y - 1) };
            foreach (BoardPos n in next)
            {
                if (n.x >= 0 && n.y >= 0 && n.x < tiles.Width && n.y < tiles.Height && !seen[n.x, n.y] && tiles.Tiles[n.x, n.y] != null)
                {
                    seen[n.x, n.y] = true;
                    open.Push(n);
                }
            }
        }
        return group;
    }

    public void OnUnInit()
    {
        EventManager.OnChestKeyUsedEvent -= OnChestKeyUsed;
        _board = null;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    private static TreasureChest ChestAt(MatchBoard board, BoardPos pos)
    {
        // Linear search through every chest's cells; returns null for a cell outside all chests,
        // opened ones included.
        foreach (TreasureChest chest in board.MatchBoardData.TreasureChestsData)
        {
            foreach (Cell cell in chest.Cells)
            {
                if (cell.BoardPos == pos)
                {
                    return chest;
                }
            }
        }
        return null;
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_OnMouseDownOnCell)
        {
            TreasureChest chest = ChestAt(board, boardPos);
            // Clicks on an opened chest, or while the board is paused, show nothing.
            if (chest != null && !chest.IsOpened && board.PauseType == BoardPauseType.BPT_None)
            {
                Cell start = board.GetCell(chest.Pos);
                // The popup is placed from the chest's start cell, not from the clicked cell; its
                // start and final coordinates are the same.
                Vector3 pos = board.ConvertPositionFromLocalToScreenSpace(start.transform.position);
                EventData eData = new EventData("OnShowTreasureChestPopupEvent");
                eData.Data["chestId"] = chest.Id;
                eData.Data["x"] = pos.x;
                eData.Data["y"] = pos.y;
                eData.Data["finalX"] = pos.x;
                eData.Data["finalY"] = pos.y;
                eData.Data["flipped"] = chest.Flipped;
                Singleton<GameManager>.Instance.EventManager.CallOnShowTreasureChestPopupEvent(eData);
            }
        }
        else if (type == BoardValueType.BVT_UnlockTreasureChestByCheat)
        {
            foreach (TreasureChest chest in board.MatchBoardData.TreasureChestsData)
            {
                if (!chest.IsOpened)
                {
                    Open(board, chest);
                    break;
                }
            }
        }
    }

    private void OnChestKeyUsed(EventData e)
    {
        if (_board == null)
        {
            return;
        }
        // The event must carry chestId and itemType as boxed ints; the casts throw otherwise.
        int chestId = (int)e.Data["chestId"];
        List<TreasureChest> chests = _board.MatchBoardData.TreasureChestsData;
        // An unknown Id or an already opened chest returns before any key is spent, so a repeated
        // event spends nothing.
        if (chestId < 0 || chestId >= chests.Count || chests[chestId].IsOpened)
        {
            return;
        }
        GameData.ItemType key = (GameData.ItemType)(int)e.Data["itemType"];
        // RemoveItem tells whether some are left, so the count is looked at first.
        if (Singleton<GameManager>.Instance.Player.GetItemsCount(key) < 1)
        {
            return;
        }
        Singleton<GameManager>.Instance.Player.RemoveItem(key, 1);
        Open(_board, chests[chestId]);
    }

    private static void Open(MatchBoard board, TreasureChest chest)
    {
        // Marked opened first so later clicks, the cheat and repeated key events pass this chest
        // by.
        chest.IsOpened = true;
        MatchBoardData data = board.MatchBoardData;
        data.BadgeStatistic.TrasureChestsOpened++;
        if (data.AreaData.ContainsKey(chest.AreaIndex))
        {
            data.AreaData[chest.AreaIndex].BadgeStatistic.TrasureChestsOpened++;
        }
        MusicManager.playSound("chest_open");

        // The treasure is collected while the cells are still the chest's.
        foreach (Cell cell in chest.Cells)
        {
            if (cell.HiddenItem != GameData.ItemType.None)
            {
                // Sends the cell's tile type as the value and the cell's position, with id 0, for
                // each cell that holds a hidden item.
                board.SetBoardValue(BoardValueType.BVT_CollectItem, 0, (float)cell.TileType, cell.BoardPos);
            }
        }
        foreach (Cell cell in chest.Cells)
        {
            cell.CellType = CellType.CT_Normal;
            // Cells outside every area (negative index) stay disabled after the chest opens.
            cell.Enabled = cell.AreaIndex >= 0;
            cell.TileAttributes.RemAttr(CellAttribute.CA_TC_Start);
            cell.UpdateTileObject();
        }
        board.SetBoardValue(BoardValueType.BVT_UnlockTreasureChest, chest.Id, 0, chest.Pos);
        // Refreshes the chest's area so chips fall into the freed cells, or -1 when the chest has
        // no area.
        board.SetMustRefresh(chest.AreaIndex >= 0 ? chest.AreaIndex : -1, RefreshType.RT_Normal);
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
