/*
 * Board strategy: signals that point the player at what is left to do. When the player has not
 * touched the board for SIGNAL_TIME seconds while the level plays, the goal tiles still to clear
 * in the active area shine (BVT_ShineLevelTiles, a LastLevelTileEffect on each for
 * SHINE_TIME seconds); then it waits again. A click on the board restarts the wait.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignalsStrategy : IBoardStrategy
{
    private const float SIGNAL_TIME = 20f;
    private const float SHINE_TIME = 2f;
    private const string SHINE_EFFECT = "LastLevelTileEffect";

    private float _idle;

    public SignalsStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _idle = 0f;
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        if (board.BoardState != GameBoardState.GBS_Default || board.PauseType != BoardPauseType.BPT_None
            || board.MatchBoardData.LevelType == LevelType.Challenge)
        {
            _idle = 0f;
            return;
        }
        _idle += dt;
        if (_idle >= SIGNAL_TIME)
        {
            _idle = 0f;
            board.SetBoardValue(BoardValueType.BVT_ShineLevelTiles);
        }
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_OnMouseDown || type == BoardValueType.BVT_OnMouseDownOnCell)
        {
            _idle = 0f;
        }
        else if (type == BoardValueType.BVT_ShineLevelTiles)
        {
            Shine(board);
        }
    }

    private static void Shine(MatchBoard board)
    {
        MatchPrefabsCache cache = Singleton<GameManager>.Instance.PrefabsCache;
        if (cache == null || cache.GetPrefab(SHINE_EFFECT) == null)
        {
            return;
        }
        Vector4 rect = board.ActiveRect;
        for (int x = Mathf.Max(0, (int)rect.x); x <= Mathf.Min(board.BoardSize.x - 1, rect.z); x++)
        {
            for (int y = Mathf.Max(0, (int)rect.y); y <= Mathf.Min(board.BoardSize.y - 1, rect.w); y++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && cell.AreaIndex == board.MatchBoardData.ActiveArea && cell.TileType == TileType.TT_LevelTile)
                {
                    GameObject effect = MatchAnimFabrik.InstantiateBoardEffect(board, SHINE_EFFECT, cell.gameObject);
                    Object.Destroy(effect, SHINE_TIME);
                }
            }
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
