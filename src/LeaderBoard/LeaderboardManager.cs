/*
 * The game's side of the leaderboard service (App42): one board per level, named "level_N", whose
 * entries are named after the player's social network id. saveUserScore adds the player's score to
 * a level's board; CommitUserScore (the retry path) looks the player's score up first so that the
 * callbacks in LeaderboardCallbacks edit it, save a new one or create the board. The level and
 * score in flight and the retry counters are kept here. getLeaderboardPositionByGroup reads a
 * level's board for the player and the friends who play, puts their scores in the friends list and
 * raises OnLeaderboardRefilledEvent.
 */
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using UnityEngine;

namespace LeaderBoard
{
    public class LeaderboardManager
    {
        /// <summary>
        /// Keys of the game on the service (the local stand-in does not check them).
        /// </summary>
        private const string API_KEY = "game-api-key";
        private const string SECRET_KEY = "game-secret-key";

        private const string BOARD_NAME_PREFIX = "level_";

        /// <summary>
        /// The level whose score is being saved or read.
        /// </summary>
        public static int currentLevel = 0;

        /// <summary>
        /// The score being saved for currentLevel, or the player's best there after a read.
        /// </summary>
        public static int currentScore = 0;

        /// <summary>
        /// Failures with error code 0 (no answer) so far; commits are retried while it is at most 5.
        /// </summary>
        public static int countError0 = 0;

        /// <summary>
        /// Failures with error code 1500 in a row; saves are retried while it is under 5.
        /// </summary>
        public static int countError1500 = 0;

        private static ServiceAPI _api;
        private static ScoreBoardService _scoreBoardService;
        private static GameService _gameService;

        private static ScoreBoardService ScoreBoard
        {
            get
            {
                if (_scoreBoardService == null)
                {
                    _scoreBoardService = Api.BuildScoreBoardService();
                }
                return _scoreBoardService;
            }
        }

        private static GameService Games
        {
            get
            {
                if (_gameService == null)
                {
                    _gameService = Api.BuildGameService();
                }
                return _gameService;
            }
        }

        private static ServiceAPI Api
        {
            get
            {
                if (_api == null)
                {
                    _api = new ServiceAPI(API_KEY, SECRET_KEY);
                }
                return _api;
            }
        }

        /// <summary>
        /// The name of a level's board.
        /// </summary>
        private static string BoardName(int level)
        {
            return BOARD_NAME_PREFIX + level;
        }

        /// <summary>
        /// The player's name on the boards: the social network id.
        /// </summary>
        private static string UserName()
        {
            return GameManager.Instance.Facebook.GetMyID();
        }

        /// <summary>
        /// Adds the player's score to the level's board; a missing board is created and the score
        /// saved again (SaveUserScore_CB, CreateGame_CB).
        /// </summary>
        public static void saveUserScore(int level, int score)
        {
            currentLevel = level;
            currentScore = score;
            ScoreBoard.SaveUserScore(BoardName(level), UserName(), score, new SaveUserScore_CB());
        }

        /// <summary>
        /// Looks up the player's score on the level's board; the callback edits it, saves a new one
        /// or creates the board (GetScoresByUser_CB).
        /// </summary>
        public static void CommitUserScore(int level, int score)
        {
            currentLevel = level;
            currentScore = score;
            ScoreBoard.GetScoresByUser(BoardName(level), UserName(), new GetScoresByUser_CB());
        }

        /// <summary>
        /// Replaces the value of an existing score entry.
        /// </summary>
        public static void EditScoreValueByID(string scoreId, int score)
        {
            ScoreBoard.EditScoreValueById(scoreId, score, new SaveUserScore_CB());
        }

        /// <summary>
        /// Creates the level's board on the service (CreateGame_CB then saves the pending score).
        /// </summary>
        public static void createGame(int level)
        {
            currentLevel = level;
            Games.CreateGame(BoardName(level), "Level " + level, new CreateGame_CB());
        }

        /// <summary>
        /// Reads the level's board for the player and the friends who play; the answer fills their
        /// scores and raises OnLeaderboardRefilledEvent (GetTopNRankersByGroup_CB).
        /// </summary>
        public static void getLeaderboardPositionByGroup(int level)
        {
            currentLevel = level;

            List<string> users = new List<string>();
            string me = UserName();
            if (!string.IsNullOrEmpty(me))
            {
                users.Add(me);
            }
            foreach (FacebookFriend friend in GameManager.Instance.Facebook.FriendsList)
            {
                if (friend.isInvited && !users.Contains(friend.id))
                {
                    users.Add(friend.id);
                }
            }

            ScoreBoard.GetTopNRankersByGroup(BoardName(level), users, new GetTopNRankersByGroup_CB(level));
        }
    }
}
