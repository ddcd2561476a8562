/*
 * Clears the special tile under a cell and records the result. Start runs in one step for tiles
 * above TT_Normal_2. It counts ground and level tiles in both the board-wide and per-area badge
 * statistics, may start a tutorial and plays the tile sound. It then fades out the blocker object,
 * spawns the destroy effect, resets the tile to TT_Normal_2 and completes. End turns a crate cell
 * back into a normal cell, checks and clears badge flags, and reports the previous and new tile
 * types to the board.
 */
using System;
using UnityEngine;

public class GetTileAction : ZAction
{
    private MatchBoard _board;
    private Cell _cell;
    /// <summary>
    /// Stays TT_None when the tile was not above TT_Normal_2, so End then reports TT_None as the
    /// previous type.
    /// </summary>
    private TileType _cellPrevTileType;

    public GetTileAction(MatchBoard board, Cell tc)
    {
        BoardArea = tc.AreaIndex;
        _board = board;
        _cell = tc;
        _cellPrevTileType = TileType.TT_None;
    }

    /// <summary>
    /// Each check is independent; types with no listed sound play nothing, and TT_Dirt and
    /// TT_TopDirt share one clip.
    /// </summary>
    public static void PlaySoundEffectForTile(TileType tile)
    {
        if (tile == TileType.TT_Ground)
            MusicManager.playSingleSound("dirt_destroy");
        if (tile == TileType.TT_Sand)
            MusicManager.playSingleSound("sand_destroy");
        if (tile == TileType.TT_Grass)
            MusicManager.playSingleSound("grass_destroy");
        if (tile == TileType.TT_Crate)
            MusicManager.playSingleSound("crate_destroy");
        if (tile == TileType.TT_Dirt)
            MusicManager.playSingleSound("dirt_blocker_cleared");
        if (tile == TileType.TT_TopDirt)
            MusicManager.playSingleSound("dirt_blocker_cleared");
        if (tile == TileType.TT_LevelTile)
            MusicManager.playSingleSound("goal_tile_remove");
        if (tile == TileType.TT_ItemRock)
            MusicManager.playSingleSound("rune_rock_destroy");
    }

    public override void Start()
    {
        if (_cell.TileType > TileType.TT_Normal_2)
        {
            var TileBadgeStatistic = _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic;
            // Ground, sand and grass all count as ground tiles, once in the board totals and once
            // in the cell's area.
            if (_cell.TileType == TileType.TT_Ground || _cell.TileType == TileType.TT_Sand || _cell.TileType == TileType.TT_Grass)
            {
                _board.MatchBoardData.BadgeStatistic.GroundTilesCollected++;
                TileBadgeStatistic.GroundTilesCollected++;
            }

            if (_cell.TileType == TileType.TT_LevelTile)
            {
                _board.MatchBoardData.BadgeStatistic.ClearedLevelTiles++;
                TileBadgeStatistic.ClearedLevelTiles++;
                // The flag is raised when the area has no level tile left; End lowers it again
                // after the badge check.
                if (!TileBadgeStatistic.ContainsLevelTile())
                {
                    TileBadgeStatistic.TriggeredLevelTilesCleared = true;
                };
                // Fires only on level 3, in area 0, exactly when the ninth level tile of that area
                // is cleared, and only if this tutorial has not been shown.
                if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 3 && _cell.AreaIndex == 0 && TileBadgeStatistic.ClearedLevelTiles == 9 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("14"))
                {
                    Singleton<GameManager>.Instance.ShowTutorial("14");
                    // With tutorials off, the follow-up tutorial is only marked as shown;
                    // otherwise the board starts its sequence.
                    if (!Singleton<GameManager>.Instance.Settings.User.Tutorials)
                        Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("37"); //tutor37
                    else
                        _board.TryStartTutor37Sequence();
                }
            }

            PlaySoundEffectForTile(_cell.TileType);

            bool destroyShieldObject = false;
            // A crate with no blocker object left gets no destroy effect below.
            if (_cell.CellType == CellType.CT_Crate && _cell.BlockerGameObject == null)
            {
                destroyShieldObject = true;
            }

            // The fade runs for 0.5 s and destroys the object when done; the reference is dropped
            // at once, so later code sees no blocker.
            if (_cell.BlockerGameObject != null && !_cell.IsChain() && !_cell.IsIce())
            {
                LeanTween.alpha(_cell.BlockerGameObject, 0f, 0.5f).setDestroyOnComplete(true);
                _cell.BlockerGameObject = null;
                if (_cell.TileType == TileType.TT_Dirt || _cell.TileType == TileType.TT_TopDirt) MusicManager.playSingleSound("dirt_blocker_cleared");
                if (_cell.TileType == TileType.TT_Crate) MusicManager.playSingleSound("crate_destroy");
            }

            string[] s = { "tile2_destroy_anim", "tile3_destroy_anim", "tile4_destroy_anim", "tile5_destroy_anim", "tile6_destroy_anim", "tile7_destroy_anim", "tile8_destroy_anim", "itemsinrock_destroy_anim" };
            // The effect name is picked by distance from TT_Dirt in the enum, so TT_Dirt takes the
            // first name and the type seven past it takes the last; types eight or more past get
            // no effect.
            int index = _cell.TileType - TileType.TT_Dirt;
            if (index < s.Length && !destroyShieldObject)
            {
                string s2 = s[index];
                GameObject go = Singleton<GameManager>.Instance.PrefabsCache.GetPrefab(s2);
                if (go != null)
                {
                    var effect = UnityEngine.Object.Instantiate(go, _cell.transform.position, Quaternion.identity) as GameObject;
                    effect.transform.parent = _cell.transform;
                    UnityEngine.Object.Destroy(effect, 1.5f);
                }
            }

            // mark cell type before changing type
            _cellPrevTileType = _cell.TileType;
            // A tile hidden under a blocker keeps its type here; End restores it for crates.
            if (!_cell.ContainsUnderBlockerTile)
            {
                _cell.TileType = TileType.TT_Normal_2;
                _cell.UpdateTileObject();
            }
        }

        SetComplete();
    }

    /// <summary>
    /// Crate cells become normal, enabled cells, and the tile stored under the crate, if any,
    /// becomes the cell's tile.
    /// </summary>
    public override void End()
    {
        //kill crates shield gameobject
        if (_cell.CellType == CellType.CT_Crate)
        {
            _board.MatchBoardData.BadgeStatistic.ClearedCrates++;
            _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic.ClearedCrates++;
            _cell.CellType = CellType.CT_Normal;
            _cell.Enabled = true;
            if (_cell.ContainsUnderBlockerTile)
            {
                _cell.ContainsUnderBlockerTile = false;
                _cell.TileType = _cell.UnderBlockerTileType;
                _cell.UnderBlockerTileType = TileType.TT_None;
            }
            _cell.BlockerGameObject = null;
            _cell.UpdateTileObject();
        }

        var matchBoardData = _board.MatchBoardData;
        var badgeStatistic = matchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic;
        // CheckBadge runs for the cell's area before both trigger flags are lowered, so each flag
        // is only set for the span of this action.
        badgeStatistic.CheckBadge();

        if (badgeStatistic.TriggeredBadge || badgeStatistic.TriggeredLevelTilesCleared)
        {
            if (badgeStatistic.TriggeredBadge)
            {
                badgeStatistic.TriggeredBadge = false;
            }

            if (badgeStatistic.TriggeredLevelTilesCleared)
            {
                badgeStatistic.TriggeredLevelTilesCleared = false;
            }
        }

        // Passes whether a level tile was just cleared, then reports the new and previous tile
        // types at this cell's position.
        _board.UpdateBoardStatistic(_cellPrevTileType == TileType.TT_LevelTile);
        _board.SetBoardValue(BoardValueType.BVT_TileGet, (int)_cell.TileType, (int)_cellPrevTileType, _cell.BoardPos);

        // End must follow Start; afterwards the action holds no cell.
        _cell = null;
    }
}
