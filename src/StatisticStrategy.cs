/*
 * Board strategy: counts the level's statistics and the totals of its badge goals. OnInit counts,
 * for the board and for each area, the goal (level) tiles, the ground tiles (ground, grass, sand)
 * and the crates, a tile under a crate included; the chest, vein and rock strategies add their
 * own totals. The clearing actions count what is cleared, and a level whose totals are all done
 * has its badge (so a level with nothing to clear would end at once). OnMatch counts the matches
 * by length and reports the player's own match (typeA, typeB: its chip types) as
 * OnMatchSwapEvent. At the end of a level the stars are brought up to the points reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatisticStrategy : IBoardStrategy
{
    public StatisticStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        MatchBoardData data = board.MatchBoardData;
        for (int x = 0; x < board.BoardSize.x; x++)
        {
            for (int y = 0; y < board.BoardSize.y; y++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell == null || cell.AreaIndex < 0 || !data.AreaData.ContainsKey(cell.AreaIndex))
                {
                    continue;
                }
                BadgeStatistic area = data.AreaData[cell.AreaIndex].BadgeStatistic;
                TileType tile = cell.ContainsUnderBlockerTile ? cell.UnderBlockerTileType : cell.TileType;

                if (tile == TileType.TT_LevelTile)
                {
                    data.BadgeStatistic.TotalLevelTiles++;
                    area.TotalLevelTiles++;
                }
                if (IsGroundTile(tile))
                {
                    data.BadgeStatistic.GroundTilesTotal++;
                    area.GroundTilesTotal++;
                }
                if (cell.CellType == CellType.CT_Crate)
                {
                    data.BadgeStatistic.TotalCrates++;
                    area.TotalCrates++;
                }
            }
        }
    }

    public static bool IsGroundTile(TileType tile)
    {
        return tile == TileType.TT_Ground || tile == TileType.TT_Grass || tile == TileType.TT_Sand;
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
        if (aCell == null || aCell.Count < 3)
        {
            return;
        }

        MatchBoardData data = board.MatchBoardData;
        switch (Mathf.Min(aCell.Count, 7))
        {
            case 3: data.Match3++; break;
            case 4: data.Match4++; break;
            case 5: data.Match5++; break;
            case 6: data.Match6++; break;
            default: data.Match7++; break;
        }

        // The first refresh after a swap that matches is the player's own match; MatchBoard marks
        // it handled right after this call.
        if (type == RefreshType.RT_Humman && !board.MatchHandled)
        {
            int typeA = -1;
            int typeB = -1;
            foreach (Cell cell in aCell)
            {
                if (cell == null || !cell.IsColorChip())
                {
                    continue;
                }
                if (typeA < 0)
                {
                    typeA = cell.ChipType;
                }
                else if (typeB < 0 && cell.ChipType != typeA)
                {
                    typeB = cell.ChipType;
                }
            }
            if (typeB < 0)
            {
                typeB = typeA;
            }

            EventData eData = new EventData("OnMatchSwapEvent");
            eData.Data["typeA"] = typeA;
            eData.Data["typeB"] = typeB;
            Singleton<GameManager>.Instance.EventManager.CallOnMatchSwapEvent(eData);
        }
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_AllLevelStuffCleared || type == BoardValueType.BVT_AllChipsCleared
            || type == BoardValueType.BVT_CaveLevelFinished)
        {
            OnLevelComplete(board);
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
        ScoresData scores = board.MatchBoardData.Scores;
        int stars = 0;
        for (int i = 0; i < scores.StarPointsNeeded.Length; i++)
        {
            if (scores.StarPoints >= scores.StarPointsNeeded[i])
            {
                stars = i + 1;
            }
        }
        scores.Stars = Mathf.Max(scores.Stars, stars);
        board.MatchBoardData.CheckBadge();
    }
}
