/*
 * Board strategy: the start of a level and its end. The board waits in GBS_StartLevelAnimation
 * until the level banner has gone (OnStartLevelAnimationFinishedEvent; at once after a quick
 * restart and in a challenge level, which show no banner) and then plays in GBS_Default. All goal tiles cleared shows the
 * goal-achieved popup, whose finish button ends the level early. A win (BVT_AllLevelStuffCleared)
 * opens the statistic window with the bonus for the moves left, a cleared challenge or cave level
 * its own statistic window. With no move left a normal or cave level reshuffles its chips under
 * the reshuffle banner (ChallengeLevelStrategy ends a challenge level instead). Out of moves
 * (but in a cave, which CaveLevelStrategy then finishes) opens the resurrect window when the
 * boots power-up is unlocked and the no-move window otherwise; a resurrect plays on (the
 * power-ups dock spends the boots, which give the moves).
 */
using System.Collections.Generic;
using UnityEngine;

public class StartEndSequenceStrategy : IBoardStrategy
{
    private const float RESHUFFLE_DELAY = 0.5f;

    private bool _reloaded;
    private MatchBoard _board;
    private bool _started;
    private bool _ended;

    public StartEndSequenceStrategy(bool reloaded)
    {
        _reloaded = reloaded;
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        _started = false;
        _ended = false;

        EventManager.OnStartLevelAnimationFinishedEvent += OnStartLevelAnimationFinished;
        EventManager.OnEventFromResurrectWindowEvent += OnEventFromResurrectWindow;

        if (_reloaded || board.MatchBoardData.LevelType == LevelType.Challenge)
        {
            StartPlay();
        }
    }

    public void OnUnInit()
    {
        EventManager.OnStartLevelAnimationFinishedEvent -= OnStartLevelAnimationFinished;
        EventManager.OnEventFromResurrectWindowEvent -= OnEventFromResurrectWindow;
        _board = null;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    /// <summary>
    /// True while the board runs an action other than a chip's hover or selection.
    /// </summary>
    public static bool IsBusy(MatchBoard board)
    {
        foreach (ZAction a in board.GetAAction())
        {
            if (!(a is MouseEnterCellAction) && !(a is MouseLeaveCellAction) && !(a is DefaultSelectCellAction))
            {
                return true;
            }
        }
        return false;
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        switch (type)
        {
            case BoardValueType.BVT_AllLevelTilesCleared:
                // The popup flies in and leaves the finish button, which opens the finish window.
                Singleton<GameManager>.Instance.EventManager.CallOnShowGoalAchievedPopup(new EventData("OnShowGoalAchievedPopup"));
                break;

            case BoardValueType.BVT_AllLevelStuffCleared:
            case BoardValueType.BVT_AllChipsCleared:
            case BoardValueType.BVT_CaveLevelFinished:
                OnLevelComplete(board);
                EndLevel(board, type);
                break;

            case BoardValueType.BVT_NoMoreMove:
                OnNoMoreMove(board);
                break;

            case BoardValueType.BVT_OutOfMoves:
                OnOutOfMoves(board);
                break;

            case BoardValueType.BVT_QuickReloadLevel:
            case BoardValueType.BVT_UnloadLevel:
                _ended = true;
                break;
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
        board.PauseType = BoardPauseType.BPT_Input;
        board.BoardState = GameBoardState.GBS_Win;
        Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "1");
    }

    private void OnStartLevelAnimationFinished(EventData e)
    {
        StartPlay();
    }

    private void StartPlay()
    {
        if (_started || _board == null)
        {
            return;
        }
        _started = true;
        if (_board.BoardState == GameBoardState.GBS_StartLevelAnimation)
        {
            _board.BoardState = GameBoardState.GBS_Default;
        }
    }

    private void EndLevel(MatchBoard board, BoardValueType type)
    {
        if (_ended)
        {
            return;
        }
        _ended = true;

        MusicManager.playSound("level_complete");

        EventData eData = new EventData("OnOpenFormNeededEvent");
        if (board.MatchBoardData.LevelType == LevelType.Challenge)
        {
            eData.Data["form"] = UIConsts.FORM_ID.CHALLENGE_STATISTIC_WINDOW;
        }
        else if (board.MatchBoardData.LevelType == LevelType.Cave)
        {
            eData.Data["form"] = UIConsts.FORM_ID.CAVE_STATISTIC_WINDOW;
        }
        else
        {
            eData.Data["form"] = UIConsts.FORM_ID.STATISTIC_WINDOW;
            eData.Data["giveMoveBonus"] = true;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
    }

    private void OnNoMoreMove(MatchBoard board)
    {
        if (_ended || board.BoardState == GameBoardState.GBS_Win || board.BoardState == GameBoardState.GBS_Failed
            || board.BoardState == GameBoardState.GBS_BlowingAllBeforeFinish)
        {
            return;
        }

        if (board.MatchBoardData.LevelType == LevelType.Challenge)
        {
            // ChallengeLevelStrategy: a challenge level with no move left is lost.
            return;
        }

        board.PauseType = BoardPauseType.BPT_Input;
        EventData eData = new EventData("OnOpenFormNeededEvent");
        eData.Data["form"] = UIConsts.FORM_ID.RESHUFFLE_ANIMATION;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
        MusicManager.playSound("reshuffle");

        board.AddParalelAction(new ExecuteAction(delegate()
        {
            if (_board == board && !_ended)
            {
                // Reshuffle ends the input pause.
                board.Reshuffle();
                board.SetMustRefresh(board.MatchBoardData.ActiveArea, RefreshType.RT_Normal);
            }
        }, RESHUFFLE_DELAY));
    }

    private void OnOutOfMoves(MatchBoard board)
    {
        if (_ended || board.MatchBoardData.LevelType == LevelType.Cave)
        {
            // CaveLevelStrategy: a cave is played to its last move, and then won.
            return;
        }
        board.PauseType = BoardPauseType.BPT_Input;

        UserData user = Singleton<GameManager>.Instance.Settings.User;
        int bootsState;
        bool bootsUnlocked = user.PowerUpsState != null && user.PowerUpsState.TryGetValue(GameData.PowerUpType.Boots, out bootsState) && bootsState > 0;
        OpenLossWindow(bootsUnlocked ? UIConsts.FORM_ID.RESURRECT_WINDOW : UIConsts.FORM_ID.NOMOVE_WINDOW);
    }

    public static void OpenLossWindow(UIConsts.FORM_ID form)
    {
        EventData eData = new EventData("OnOpenFormNeededEvent");
        eData.Data["form"] = form;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
    }

    private void OnEventFromResurrectWindow(EventData e)
    {
        if (_board == null || e == null || !e.Data.ContainsKey("command"))
        {
            return;
        }
        string command = (string)e.Data["command"];
        if (command == "resurrect")
        {
            // MatchManager puts the board back to play; the dock runs the boots.
            _ended = false;
        }
    }
}
