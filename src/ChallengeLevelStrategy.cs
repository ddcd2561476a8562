/*
 * Board strategy: the rules of a challenge level: clear every chip in the fewest moves. The level
 * gives no new chips and its moves are not limited (MatchBoard counts MovesUsed; the board itself
 * sees the cleared field and reports BVT_AllChipsCleared, a win). When chips are left but no move
 * can match them (BVT_NoMoreMove) the challenge is lost and the no-move window offers a retry.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeLevelStrategy : IBoardStrategy
{
    private bool _ended;

    public ChallengeLevelStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _ended = false;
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
        switch (type)
        {
            case BoardValueType.BVT_NoMoreMove:
                if (!_ended && board.BoardState != GameBoardState.GBS_Win && ChipsLeft(board) > 0)
                {
                    _ended = true;
                    board.BoardState = GameBoardState.GBS_Failed;
                    board.PauseType = BoardPauseType.BPT_Input;
                    MusicManager.playSound("ran_out_of_moves");
                    StartEndSequenceStrategy.OpenLossWindow(UIConsts.FORM_ID.NOMOVE_WINDOW);
                }
                break;

            case BoardValueType.BVT_AllChipsCleared:
                OnLevelComplete(board);
                break;
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
        _ended = true;
    }

    /// <summary>
    /// Chips still in the active area.
    /// </summary>
    public static int ChipsLeft(MatchBoard board)
    {
        int count = 0;
        Vector4 rect = board.ActiveRect;
        for (int x = Mathf.Max(0, (int)rect.x); x <= Mathf.Min(board.BoardSize.x - 1, rect.z); x++)
        {
            for (int y = Mathf.Max(0, (int)rect.y); y <= Mathf.Min(board.BoardSize.y - 1, rect.w); y++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && cell.IsChip())
                {
                    count++;
                }
            }
        }
        return count;
    }
}
