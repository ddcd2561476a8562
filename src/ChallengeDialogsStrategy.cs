/*
 * Board strategy: the dialogue of a challenge level. Amadeus' bubble (AmadeusChellenge) is shown
 * SHOW_DELAY seconds into the level and updated, with the moves left to beat the fewest, after
 * each move the player makes (MatchBoardData.MovesUsed changing).
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeDialogsStrategy : IBoardStrategy
{
    private const float SHOW_DELAY = 1f;

    private float _timer;
    private bool _shown;
    private int _movesUsed;

    public ChallengeDialogsStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _timer = 0f;
        _shown = false;
        _movesUsed = board.MatchBoardData.MovesUsed;
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        if (!_shown)
        {
            _timer += dt;
            if (_timer >= SHOW_DELAY)
            {
                _shown = true;
                Send("show");
                Send("update");
            }
        }
        if (board.MatchBoardData.MovesUsed != _movesUsed)
        {
            _movesUsed = board.MatchBoardData.MovesUsed;
            Send("update");
        }
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_AllChipsCleared)
        {
            OnLevelComplete(board);
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
        Send("update");
    }

    private static void Send(string command)
    {
        EventData eData = new EventData("OnEventToAmadeusDialog");
        eData.Data["command"] = command;
        Singleton<GameManager>.Instance.EventManager.CallOnEventToAmadeusDialog(eData);
    }
}
