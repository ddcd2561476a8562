/*
 * App42 callback for reading a level's board for the player and the friends who play: each friend
 * who plays gets the best score found (0 when none), LeaderboardManager.currentScore gets the
 * player's, and OnLeaderboardRefilledEvent tells the play window to refill its list. A board with
 * no scores or no board at all counts as no scores; every failure is also broadcast through
 * CallOnLeaderboardEvent with the exception under the key "data".
 */
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using UnityEngine;

namespace LeaderBoard
{
    public class GetTopNRankersByGroup_CB : App42CallBack
    {
        private readonly int _level;

        public GetTopNRankersByGroup_CB(int level)
        {
            _level = level;
        }

        public void OnSuccess(object response)
        {
            Game game = (Game)response;
            Fill(game.GetScoreList());
        }

        public void OnException(System.Exception e)
        {
            Debug.Log("Leaderboard of level " + _level + " not read: " + e.Message);
            Fill(new List<Game.Score>());

            EventData eData = new EventData("app42 error");
            eData.Data.Add("data", e);
            GameManager.Instance.EventManager.CallOnLeaderboardEvent(eData);
        }

        private void Fill(IList<Game.Score> scores)
        {
            FacebookManager facebook = GameManager.Instance.Facebook;
            string me = facebook.GetMyID();

            foreach (FacebookFriend friend in facebook.FriendsList)
            {
                if (friend.isInvited)
                {
                    friend.currentScore = 0;
                }
            }

            int myScore = 0;
            foreach (Game.Score score in scores)
            {
                string user = score.GetUserName();
                if (user == me)
                {
                    myScore = Mathf.Max(myScore, (int)score.GetValue());
                    continue;
                }
                foreach (FacebookFriend friend in facebook.FriendsList)
                {
                    if (friend.id == user && friend.isInvited && score.GetValue() > friend.currentScore)
                    {
                        friend.currentScore = score.GetValue();
                    }
                }
            }

            if (LeaderboardManager.currentLevel == _level)
            {
                LeaderboardManager.currentScore = myScore;
            }

            GameManager.Instance.EventManager.CallOnLeaderboardRefilledEvent(new EventData("OnLeaderboardRefilledEvent"));
        }
    }
}
