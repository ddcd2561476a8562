/*
 * Board strategy: saves a level in progress and restores it. When the board is asked to save
 * (BVT_SaveLevel, after MatchBoard.SaveCurrentLevel marked the level saved) it writes the level's
 * progress (moves, scores, badge statistics of the board and each area, resources, keys, opened
 * chests, depleted veins, unlocked obstacles) and every cell's chip, tile, blocker, ice, chain and
 * hidden item as JSON to PlayerPrefs under SAVE_KEY, puts a copy of the board data into the user's
 * SavedLevelData and has the obstacle dock save its items. A level already won or lost is not
 * saved but cleared. When a saved level is loaded (BVT_RestoreLevel) it puts all of this back;
 * a quick restart (BVT_QuickReloadLevel) forgets the save, so the level starts afresh.
 * The user's settings keep SavedLevelData without its board data (MatchBoardData is not
 * serializable), so the constructor, which runs before MatchBoard.Init reads the saved moves,
 * rebuilds that from PlayerPrefs, or forgets a save that cannot be found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save builds a SavedBoard from MatchBoardData and the cells. Read accepts the stored JSON only
/// for the current user and level. Restore copies the save onto a board already built from the
/// level map, matching saved lists to the fresh data by index or key. Besides the JSON, the
/// constructor and Save keep user.SavedLevelData.BoardData as a small MatchBoardData that holds the
/// move counts.
/// </summary>
public class SaveLoadStrategy : IBoardStrategy
{
    /// <summary>
    /// A single PlayerPrefs slot holds the save, so each new save overwrites the previous one.
    /// </summary>
    public const string SAVE_KEY = "SavedLevelBoard";

    /// <summary>
    /// One cell of a saved board.
    /// </summary>
    [Serializable]
    public class SavedCell
    {
        /// <summary>
        /// X and Y locate the cell again through GetCell. Enum values are stored as ints, so
        /// changing those enums' numbering changes what existing saves mean.
        /// </summary>
        public int X, Y;
        public int Chip;
        public int Tile;
        public int CellType;
        public int UnderTile;
        public bool ContainsUnderTile;
        public bool Enabled;
        public int Ice;
        public int Chain;
        public int Hidden;
        /// <summary>
        /// Glow7 and GlowX are the only chip attributes saved.
        /// </summary>
        public bool Glow7;
        public bool GlowX;
    }

    /// <summary>
    /// A saved level: whose it is, its progress and its cells.
    /// </summary>
    [Serializable]
    public class SavedBoard
    {
        /// <summary>
        /// Read uses User and Level to reject a save made by another player or for another level.
        /// </summary>
        public string User;
        public int Level;
        public int MoveCount, ExtraMoveCount, MovesUsed, FewestMoves, ActiveArea;
        public int StarPoints, Stars;
        public int Match3, Match4, Match5, Match6, Match7;
        public int GoldKeys, SilverKeys;
        public BadgeStatistic BadgeStatistic;
        /// <summary>
        /// These three lists run in parallel, one entry per area, because JsonUtility does not
        /// serialize dictionaries. Entry i of each list belongs to area AreaIndices[i].
        /// </summary>
        public List<int> AreaIndices = new List<int>();
        public List<BadgeStatistic> AreaStatistics = new List<BadgeStatistic>();
        public List<int> AreaPortalGems = new List<int>();
        /// <summary>
        /// Holds one value per ResourceType in Enum.GetValues order; a resource missing from the
        /// level's dictionary is stored as 0.
        /// </summary>
        public List<float> Collected = new List<float>();
        public List<float> Started = new List<float>();
        public List<int> OpenedChests = new List<int>();
        /// <summary>
        /// Capacities are stored in ResourceVeinsData order, which is the order of the vein Ids.
        /// </summary>
        public List<int> VeinCapacities = new List<int>();
        public List<int> UnlockedObstacles = new List<int>();
        public List<SavedCell> Cells = new List<SavedCell>();
    }

    public SaveLoadStrategy()
    {
        UserData user = Singleton<GameManager>.Instance.Player;
        if (user == null || !user.IsCurrentLevelSaved())
        {
            return;
        }
        // Board data already in memory is kept; only missing board data is rebuilt from
        // PlayerPrefs.
        if (user.SavedLevelData != null && user.SavedLevelData.BoardData != null)
        {
            return;
        }

        SavedBoard saved = Read(user);
        if (saved == null)
        {
            // If the save is missing, unreadable, or belongs to another user or level,
            // ClearSavedLevel is called.
            user.ClearSavedLevel();
            return;
        }
        if (user.SavedLevelData == null)
        {
            user.SavedLevelData = new SavedLevelData();
        }
        // Only the three move counts are rebuilt here; the rest of the state comes back in Restore
        // from the same JSON.
        MatchBoardData boardData = new MatchBoardData();
        boardData.MoveCount = saved.MoveCount;
        boardData.ExtraMoveCount = saved.ExtraMoveCount;
        boardData.MovesUsed = saved.MovesUsed;
        user.SavedLevelData.BoardData = boardData;
    }

    public void OnInit(MatchBoard board)
    {
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_SaveLevel)
        {
            Save(board);
        }
        else if (type == BoardValueType.BVT_RestoreLevel)
        {
            Restore(board);
        }
        else if (type == BoardValueType.BVT_QuickReloadLevel)
        {
            // A restart plays the level afresh, not from its save.
            Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
            // Deleting the key as well means a later Restore finds no board to load.
            PlayerPrefs.DeleteKey(SAVE_KEY);
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    /// <summary>
    /// Returns null for an absent or empty key, for text JsonUtility cannot parse (logged as a
    /// warning), or when Level or User differs from the current ones. Callers treat null as having
    /// no save.
    /// </summary>
    private static SavedBoard Read(UserData user)
    {
        string json = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        SavedBoard saved = null;
        try
        {
            saved = JsonUtility.FromJson<SavedBoard>(json);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("SaveLoadStrategy: saved level unreadable: " + ex.Message);
            return null;
        }
        if (saved == null || saved.Level != user.CurrentLevelNumber || saved.User != user.Name)
        {
            return null;
        }
        return saved;
    }

    private void Save(MatchBoard board)
    {
        UserData user = Singleton<GameManager>.Instance.Settings.User;
        // A board that is won, failed, finishing or unloading has nothing to resume, so its save
        // mark is dropped and nothing is written.
        if (board.BoardState == GameBoardState.GBS_Win || board.BoardState == GameBoardState.GBS_Failed
            || board.BoardState == GameBoardState.GBS_BlowingAllBeforeFinish || board.BoardState == GameBoardState.GBS_Unloading)
        {
            user.ClearSavedLevel();
            return;
        }

        MatchBoardData data = board.MatchBoardData;
        SavedBoard saved = new SavedBoard();
        saved.User = user.Name;
        saved.Level = user.CurrentLevelNumber;
        saved.MoveCount = data.MoveCount;
        saved.ExtraMoveCount = data.ExtraMoveCount;
        saved.MovesUsed = data.MovesUsed;
        saved.FewestMoves = data.FewestMoves;
        saved.ActiveArea = data.ActiveArea;
        saved.StarPoints = data.Scores.StarPoints;
        saved.Stars = data.Scores.Stars;
        saved.Match3 = data.Match3;
        saved.Match4 = data.Match4;
        saved.Match5 = data.Match5;
        saved.Match6 = data.Match6;
        saved.Match7 = data.Match7;
        saved.GoldKeys = data.GoldTreasureChestKeysAvailable;
        saved.SilverKeys = data.SilverTreasureChestKeysAvailable;
        saved.BadgeStatistic = data.BadgeStatistic;
        foreach (KeyValuePair<int, FieldAreaData> area in data.AreaData)
        {
            saved.AreaIndices.Add(area.Key);
            saved.AreaStatistics.Add(area.Value.BadgeStatistic);
            saved.AreaPortalGems.Add(area.Value.PortalGems);
        }
        // Save and Restore both walk the enum order, so Restore reads Collected and Started back
        // by the same positions.
        foreach (ResourceType res in Enum.GetValues(typeof(ResourceType)))
        {
            float v;
            data.CollectedResources.TryGetValue(res, out v);
            saved.Collected.Add(v);
            data.StartResources.TryGetValue(res, out v);
            saved.Started.Add(v);
        }
        // Chests are saved by list position, so on load the level must build TreasureChestsData in
        // the same order.
        for (int i = 0; i < data.TreasureChestsData.Count; i++)
        {
            if (data.TreasureChestsData[i].IsOpened)
            {
                saved.OpenedChests.Add(i);
            }
        }
        foreach (ResourceVein vein in data.ResourceVeinsData)
        {
            saved.VeinCapacities.Add(vein.Capacity);
        }
        foreach (KeyValuePair<int, ObstacleUnlockingData> obstacle in data.ObstaclesData)
        {
            if (obstacle.Value.Unlocked)
            {
                saved.UnlockedObstacles.Add(obstacle.Key);
            }
        }

        // Cells are written row by row. Missing cells and cells of the empty type are skipped, so
        // on restore they keep what the level map built.
        for (int y = 0; y < board.BoardSize.y; y++)
        {
            for (int x = 0; x < board.BoardSize.x; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell == null || cell.CellType == CellType.CT_Empty)
                {
                    continue;
                }
                SavedCell sc = new SavedCell();
                sc.X = x;
                sc.Y = y;
                sc.Chip = cell.ChipType;
                sc.Tile = (int)cell.TileType;
                sc.CellType = (int)cell.CellType;
                sc.UnderTile = (int)cell.UnderBlockerTileType;
                sc.ContainsUnderTile = cell.ContainsUnderBlockerTile;
                sc.Enabled = cell.Enabled;
                sc.Ice = cell.Ice;
                sc.Chain = cell.Chain;
                sc.Hidden = (int)cell.HiddenItem;
                sc.Glow7 = cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPiece7);
                sc.GlowX = cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPieceX);
                saved.Cells.Add(sc);
            }
        }

        // PlayerPrefs.Save writes the prefs to disk at once instead of waiting for the application
        // to quit.
        PlayerPrefs.SetString(SAVE_KEY, JsonUtility.ToJson(saved));
        PlayerPrefs.Save();

        if (user.SavedLevelData == null)
        {
            user.SavedLevelData = new SavedLevelData();
        }
        // This copy holds only the moves, active area and level type; the full state is kept in
        // the JSON.
        MatchBoardData copy = new MatchBoardData();
        copy.MoveCount = data.MoveCount;
        copy.ExtraMoveCount = data.ExtraMoveCount;
        copy.MovesUsed = data.MovesUsed;
        copy.ActiveArea = data.ActiveArea;
        copy.LevelType = data.LevelType;
        user.SavedLevelData.BoardData = copy;

        EventData eData = new EventData("OnObstacleItemSaveLoadEvent");
        eData.Data["Save"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemSaveLoadEvent(eData);
    }

    private void Restore(MatchBoard board)
    {
        UserData user = Singleton<GameManager>.Instance.Settings.User;
        SavedBoard saved = Read(user);
        if (saved == null)
        {
            // Without a matching save, the board stays as the level map built it.
            return;
        }

        MatchBoardData data = board.MatchBoardData;
        data.RestoreLevelFromSavedState = true;
        data.MoveCount = saved.MoveCount;
        data.ExtraMoveCount = saved.ExtraMoveCount;
        data.MovesUsed = saved.MovesUsed;
        // A saved FewestMoves of 0 or below leaves the level's own value in place.
        if (saved.FewestMoves > 0)
        {
            data.FewestMoves = saved.FewestMoves;
        }
        data.Scores.StarPoints = saved.StarPoints;
        data.Scores.Stars = saved.Stars;
        data.Match3 = saved.Match3;
        data.Match4 = saved.Match4;
        data.Match5 = saved.Match5;
        data.Match6 = saved.Match6;
        data.Match7 = saved.Match7;
        data.GoldTreasureChestKeysAvailable = saved.GoldKeys;
        data.SilverTreasureChestKeysAvailable = saved.SilverKeys;
        if (saved.BadgeStatistic != null)
        {
            data.BadgeStatistic = saved.BadgeStatistic;
        }
        // Runs up to the shorter of the two lists and skips areas missing from AreaData. Portal
        // gems are set only when the save has an entry at that position.
        for (int i = 0; i < saved.AreaIndices.Count && i < saved.AreaStatistics.Count; i++)
        {
            FieldAreaData area;
            if (data.AreaData.TryGetValue(saved.AreaIndices[i], out area))
            {
                area.BadgeStatistic = saved.AreaStatistics[i];
                if (i < saved.AreaPortalGems.Count)
                {
                    area.PortalGems = saved.AreaPortalGems[i];
                }
            }
        }
        // r walks Collected and Started in the same enum order Save used. If a list is shorter,
        // the remaining resources keep their fresh values.
        int r = 0;
        foreach (ResourceType res in Enum.GetValues(typeof(ResourceType)))
        {
            if (r < saved.Collected.Count)
            {
                data.CollectedResources[res] = saved.Collected[r];
            }
            if (r < saved.Started.Count)
            {
                data.StartResources[res] = saved.Started[r];
            }
            r++;
        }
        // Out-of-range indices are ignored, and chests are only ever marked opened here, never
        // closed.
        foreach (int chest in saved.OpenedChests)
        {
            if (chest >= 0 && chest < data.TreasureChestsData.Count)
            {
                data.TreasureChestsData[chest].IsOpened = true;
            }
        }
        // Capacities are applied by position up to the shorter list. Vein cells themselves come
        // back through the saved cell types.
        for (int i = 0; i < saved.VeinCapacities.Count && i < data.ResourceVeinsData.Count; i++)
        {
            data.ResourceVeinsData[i].Capacity = saved.VeinCapacities[i];
        }
        foreach (int obstacle in saved.UnlockedObstacles)
        {
            ObstacleUnlockingData ob;
            if (data.ObstaclesData.TryGetValue(obstacle, out ob))
            {
                ob.Unlocked = true;
            }
        }

        foreach (SavedCell sc in saved.Cells)
        {
            Cell cell = board.GetCell(sc.X, sc.Y);
            if (cell != null)
            {
                RestoreCell(board, cell, sc);
            }
        }

        // The camera moves only when the saved area exists in this level.
        if (data.AreaData.ContainsKey(saved.ActiveArea))
        {
            board.MoveCameraToArea(saved.ActiveArea, false, 1f);
        }

        EventData eData = new EventData("OnObstacleItemSaveLoadEvent");
        eData.Data["Load"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemSaveLoadEvent(eData);

        // The score dock shows the restored points itself once the board is ready (its Init).
        board.SetMustRefresh(data.ActiveArea, RefreshType.RT_Normal);
    }

    private static void RestoreCell(MatchBoard board, Cell cell, SavedCell sc)
    {
        // The types are set before the blocker check below, which reads them through IsBlocker.
        cell.TileType = (TileType)sc.Tile;
        cell.CellType = (CellType)sc.CellType;
        cell.UnderBlockerTileType = (TileType)sc.UnderTile;
        cell.ContainsUnderBlockerTile = sc.ContainsUnderTile;
        cell.Enabled = sc.Enabled;
        cell.HiddenItem = (GameData.ItemType)sc.Hidden;

        // A blocker object left by the level map is destroyed once the cell is neither a blocker
        // nor an item rock. This happens only while the cell has no ice or chain, and these are
        // still the fresh counts, read before the saved ones are set.
        bool blocked = cell.IsBlocker() || cell.TileType == TileType.TT_ItemRock;
        if (!blocked && cell.BlockerGameObject != null && cell.Ice == 0 && cell.Chain == 0)
        {
            UnityEngine.Object.Destroy(cell.BlockerGameObject);
            cell.BlockerGameObject = null;
        }
        cell.UpdateTileObject();

        // Ice and chain objects are rebuilt only when the saved count differs. For example, fresh
        // Ice 2 with saved 1 sets 1 and updates the ice object.
        if (cell.Ice != sc.Ice)
        {
            cell.Ice = sc.Ice;
            cell.UpdateIceObject(board, false);
        }
        if (cell.Chain != sc.Chain)
        {
            cell.Chain = sc.Chain;
            cell.UpdateChainObject(board, false);
        }

        // Both glows are cleared first, so a glow that the fresh chip had but the saved chip
        // lacked does not linger.
        cell.ChipAttributes.RemAttr(CellAttribute.CA_GlowingPiece7);
        cell.ChipAttributes.RemAttr(CellAttribute.CA_GlowingPieceX);
        cell.ChipType = sc.Chip;
        if (sc.Glow7)
        {
            cell.ChipAttributes.AddAttr(CellAttribute.CA_GlowingPiece7);
        }
        if (sc.GlowX)
        {
            cell.ChipAttributes.AddAttr(CellAttribute.CA_GlowingPieceX);
        }
        // The chip object is refreshed only after its type and attributes are both set.
        cell.UpdateChipObject();
        if (cell.CellType == CellType.CT_ItemInRock)
        {
            cell.UpdateItemInRock();
        }
    }
}
