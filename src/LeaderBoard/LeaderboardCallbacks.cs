/*
 * App42 callbacks that drive leaderboard saves through static state on LeaderboardManager: the
 * current level, the current score and the retry counters. Reading a user's scores either edits
 * the first score or, depending on the error code, saves a new score, creates the board, or
 * retries. A successful board creation then saves the pending score, so error 3002 leads to create
 * and then save. Every success and every failure is also broadcast through CallOnLeaderboardEvent
 * with the response or exception under the key "data".
 */
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using System;
using System.Collections.Generic;

namespace LeaderBoard
{
    /// <summary>
    /// Has no state or behaviour; the callback classes below do not use it.
    /// </summary>
    public class LeaderBoardCallbacks
    {
        public LeaderBoardCallbacks()
        {

        }

    }

    #region GetScoresByUser_CB
    /// <summary>
    /// Handles the result of looking up the user's scores on a board.
    /// </summary>
    public class GetScoresByUser_CB : App42CallBack
    {
        public void OnSuccess(object response)
        {

            // The response must be a Game, or the cast throws.
            com.shephertz.app42.paas.sdk.csharp.game.Game game = (com.shephertz.app42.paas.sdk.csharp.game.Game)response;
            Debug.Log("gameName is : " + game.GetName());
            for (int i = 0; i < game.GetScoreList().Count; i++)
            {
                Debug.Log("username is :  " + game.GetScoreList()[i].GetUserName());
                Debug.Log("value is : " + game.GetScoreList()[i].GetValue());
                Debug.Log("scoreId is :  " + game.GetScoreList()[i].GetScoreId());
            }

            // Needs at least one score in the list. The first entry's score ID is edited to hold
            // LeaderboardManager.currentScore.
            LeaderboardManager.EditScoreValueByID(game.GetScoreList()[0].GetScoreId(), LeaderboardManager.currentScore);
        }

        public void OnException(System.Exception e)
        {
            // Every exception is treated as an App42Exception; any other type makes the cast
            // throw.
            App42Exception ex = (App42Exception)e;
            Debug.Log("Exception is (GetScoresByUser_CB) : " + ex.ToString());
            Debug.Log("AppErrorCode : " + ex.GetAppErrorCode());
            // Error code 3010 saves the current score as a new entry for the current level.
            if (ex.GetAppErrorCode() == 3010)
            {
                LeaderboardManager.saveUserScore(LeaderboardManager.currentLevel,LeaderboardManager.currentScore);
            }
            if (ex.GetAppErrorCode() == 3002)
            {
                Debug.Log("-=LD_ERROR Create Game: GetScoresByUser_CB if (exception.GetAppErrorCode() == 3002)");
                LeaderboardManager.createGame(LeaderboardManager.currentLevel);
            }
            // countError0 is never reset here. Commits are retried while it is at most 5, so the
            // sixth code-0 failure (count 6) starts no retry.
            if (ex.GetAppErrorCode() == 0)
            {
                LeaderboardManager.countError0++;
                if (LeaderboardManager.countError0 <= 5)
                {
                    LeaderboardManager.CommitUserScore(LeaderboardManager.currentLevel, LeaderboardManager.currentScore);
                }
            }

            // Runs for every error code, after any retry or board creation has been started.
            EventData eData = new EventData("app42 error");
            eData.Data = new Dictionary<string, object>();
            eData.Data.Add("data", ex);

            Singleton<GameManager>.Instance.EventManager.CallOnLeaderboardEvent(eData);
        }
    }
    #endregion

    #region CreateGame_CB
    public class CreateGame_CB : App42CallBack
    {
        public void OnSuccess(object response)
        {

            // Saves only a positive level with a non-negative score; level 0, for example, skips
            // the save.
            if ((LeaderboardManager.currentLevel > 0) && (LeaderboardManager.currentScore >= 0))
            {
                LeaderboardManager.saveUserScore(LeaderboardManager.currentLevel,LeaderboardManager.currentScore);
            }
            EventData eData = new EventData("app42 event create game");
            eData.Data = new Dictionary<string, object>();
            eData.Data.Add("data", response);

            Singleton<GameManager>.Instance.EventManager.CallOnLeaderboardEvent(eData);
        }

        public void OnException(System.Exception e)
        {

            App42Exception ex = (App42Exception)e;
            Debug.Log("APP42 Error creating game: " + (ex));

            EventData eData = new EventData("app42 error");
            eData.Data = new Dictionary<string, object>();
            eData.Data.Add("data", ex);

            Singleton<GameManager>.Instance.EventManager.CallOnLeaderboardEvent(eData);
        }
    }
    #endregion

    #region saveUserScore_CB
    public class SaveUserScore_CB : App42CallBack
    {
        public void OnSuccess(object response)
        {
            Debug.Log("saveUserScore callback OK.");

            EventData eData = new EventData("app42 event save user score");
            eData.Data = new Dictionary<string, object>();
            eData.Data.Add("data", response);
            Singleton<GameManager>.Instance.EventManager.CallOnLeaderboardEvent(eData);
        }
        public void OnException(System.Exception e)
        {
            Debug.Log("saveUserScore" + (e.Message));
            App42Exception ex = (App42Exception)e;
            // Counts 0 to 4 each retry the commit and then increment. When the count reaches 5,
            // the next 1500 failure resets it to 0 without retrying, so a further 1500 failure
            // starts a new run of five retries.
            if (ex.GetAppErrorCode() == 1500)
            {
                if (LeaderboardManager.countError1500 < 5)
                {
                    LeaderboardManager.CommitUserScore(LeaderboardManager.currentLevel,LeaderboardManager.currentScore);
                    LeaderboardManager.countError1500++;
                }
                else
                {
                    LeaderboardManager.countError1500 = 0;
                }
            }
            // Error 3002 creates the board. CreateGame_CB then saves the pending score.
            if (ex.GetAppErrorCode() == 3002)
            {
                Debug.Log("-=LD_ERROR Create Game: SaveUserScore_CB if (exception.GetAppErrorCode() == 3002)");
                LeaderboardManager.createGame(LeaderboardManager.currentLevel);
            }

            EventData eData = new EventData("app42 error");
            eData.Data = new Dictionary<string, object>();
            eData.Data.Add("data", ex);
            Singleton<GameManager>.Instance.EventManager.CallOnLeaderboardEvent(eData);
        }
    }
    #endregion //saveUserScore_CB
}
