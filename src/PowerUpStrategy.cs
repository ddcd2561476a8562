/*
 * Board strategy: power-ups on the board. A power-up chosen on the dock that waits for a cell
 * (OnPowerUpSelectedEvent) puts the board into BoardMousePowerUpState, which places it on the
 * cell clicked and spends one charge. One that runs at once (OnPowerUpClickedEvent: boots,
 * tornado, morning star) spends a charge and starts here at the centre of the active area; the
 * morning star then waits for the cells it smashes. A power-up taken back (BVT_ReturnPowerUp), or
 * one that cannot start, goes back to the dock (OnPowerUpDropedOnFieldEvent); a morning star taken
 * back before its first hit gives its charge back. At the end of a level running power-ups finish.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpStrategy : IBoardStrategy
{
    private MatchBoard _board;

    public PowerUpStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        EventManager.OnPowerUpClickedEvent += OnPowerUpClicked;
        EventManager.OnPowerUpSelectedEvent += OnPowerUpSelected;
    }

    public void OnUnInit()
    {
        EventManager.OnPowerUpClickedEvent -= OnPowerUpClicked;
        EventManager.OnPowerUpSelectedEvent -= OnPowerUpSelected;
        _board = null;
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
            case BoardValueType.BVT_ReturnPowerUp:
                ReturnPowerUp(board, true);
                break;

            case BoardValueType.BVT_AllLevelStuffCleared:
            case BoardValueType.BVT_AllChipsCleared:
            case BoardValueType.BVT_CaveLevelFinished:
            case BoardValueType.BVT_OutOfMoves:
                OnLevelComplete(board);
                break;
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
        if (board.ActivePowerUp != GameData.PowerUpType.None)
        {
            ReturnPowerUp(board, false);
        }
        foreach (ZAction action in board.PowerUpWorker.GetAAction())
        {
            if (action != null && !action.IsComplete())
            {
                action.SetComplete();
            }
        }
    }

    private static bool CanPlay(MatchBoard board)
    {
        return board.PauseType == BoardPauseType.BPT_None
            && (board.BoardState == GameBoardState.GBS_Default || board.BoardState == GameBoardState.GBS_LevelTilesCleared);
    }

    private static int Charges(GameData.PowerUpType type)
    {
        int count;
        Singleton<GameManager>.Instance.Player.PowerUpCounter.TryGetValue(type, out count);
        return count;
    }

    private static void ChangeCharges(GameData.PowerUpType type, int delta)
    {
        UserData user = Singleton<GameManager>.Instance.Player;
        user.PowerUpCounter[type] = Charges(type) + delta;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(new EventData("OnPowerUpChangedEvent"));
    }

    private static void Dropped(GameData.PowerUpType type, bool waitForMouseUp)
    {
        EventData eData = new EventData("OnPowerUpDropedOnFieldEvent");
        eData.Data["type"] = (int)type;
        eData.Data["waitformouseup"] = waitForMouseUp;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpDropedOnFieldEvent(eData);
    }

    private void OnPowerUpSelected(EventData e)
    {
        GameData.PowerUpType type = (GameData.PowerUpType)(int)e.Data["type"];
        if (_board == null || !CanPlay(_board) || Charges(type) <= 0)
        {
            Dropped(type, false);
            return;
        }

        _board.ActivePowerUp = type;
        _board.IsPowerupDragging = false;
        _board.SetSelectCell(null);
        _board.MouseState = new BoardMousePowerUpState(_board);
    }

    private void OnPowerUpClicked(EventData e)
    {
        GameData.PowerUpType type = (GameData.PowerUpType)(int)e.Data["type"];
        if (_board == null || !CanPlay(_board) || Charges(type) <= 0 || _board.ActivePowerUp != GameData.PowerUpType.None)
        {
            Dropped(type, false);
            return;
        }

        BoardPos pos = BoardPos.Zero;
        FieldAreaData area = _board.MatchBoardData.ActiveAreaData;
        if (area != null)
        {
            pos = area.Center;
        }

        PowerUpsBase powerUp = PowerUpsBase.Create(type, pos, _board);
        if (powerUp == null)
        {
            Dropped(type, false);
            return;
        }

        ChangeCharges(type, -1);
        if (type == GameData.PowerUpType.Morningstar)
        {
            // The morning star waits for the cells clicked; BoardMousePowerUpState hands them on.
            _board.ActivePowerUp = type;
            _board.IsPowerupDragging = true;
            _board.SetSelectCell(null);
            _board.MouseState = new BoardMousePowerUpState(_board);
            PowerUpsBase.AttachPowerUpCursor(type);
        }
        _board.PowerUpWorker.AddParalelAction(powerUp);
    }

    private void ReturnPowerUp(MatchBoard board, bool waitForMouseUp)
    {
        GameData.PowerUpType type = board.ActivePowerUp;
        if (type == GameData.PowerUpType.None)
        {
            return;
        }

        if (type == GameData.PowerUpType.Morningstar)
        {
            foreach (ZAction action in board.PowerUpWorker.GetAAction())
            {
                MorningStar star = action as MorningStar;
                if (star != null && !star.IsComplete())
                {
                    if (!star.IsUsed)
                    {
                        star.Break();
                        ChangeCharges(type, 1);
                    }
                    else
                    {
                        star.SetComplete();
                    }
                }
            }
        }

        BoardMousePowerUpState state = board.MouseState as BoardMousePowerUpState;
        if (state != null)
        {
            state.ReturnToMatchingState();
        }
        else
        {
            PowerUpsBase.DetachPowerUpCursor(type);
            board.ActivePowerUp = GameData.PowerUpType.None;
        }
        board.IsPowerupDragging = false;
        Dropped(type, waitForMouseUp);
    }
}
