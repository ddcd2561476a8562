/*
 * Stand-in for App42's ScoreBoardService (App42 cloud SDK, com.shephertz.app42.paas.sdk.csharp.game):
 * saves, edits and ranks scores on the boards of the local store (App42LocalStore). Each call does
 * its work at once and answers on the next frame: a Game holding the scores concerned, or an
 * App42Exception with 3002 (no such board) or 3010 (no score yet).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	public class ScoreBoardService
	{
		internal ScoreBoardService()
		{
		}

		/// <summary>Adds a new score for the user; the answer's list holds that score.</summary>
		public void SaveUserScore(string gameName, string gameUserName, double gameScore, App42CallBack requestCallback)
		{
			JsonObject root = App42LocalStore.Load();
			JsonArray scores = App42LocalStore.Scores(root, gameName);
			if (scores == null)
			{
				App42LocalStore.Fail(requestCallback, App42LocalStore.NoSuchGame(gameName));
				return;
			}
			JsonObject score = new JsonObject();
			score["scoreId"] = Guid.NewGuid().ToString("N");
			score["userName"] = gameUserName;
			score["value"] = gameScore;
			score["createdOn"] = DateTime.UtcNow.ToString("o");
			scores.Add(score);
			App42LocalStore.Save(root);
			App42LocalStore.Succeed(requestCallback, App42LocalStore.ToGame(gameName, new JsonNode[] { score }));
		}

		/// <summary>The user's scores on the board, best first; 3010 when there are none.</summary>
		public void GetScoresByUser(string gameName, string userName, App42CallBack requestCallback)
		{
			JsonObject root = App42LocalStore.Load();
			JsonArray scores = App42LocalStore.Scores(root, gameName);
			if (scores == null)
			{
				App42LocalStore.Fail(requestCallback, App42LocalStore.NoSuchGame(gameName));
				return;
			}
			List<JsonNode> mine = scores.Where(score => (string)score["userName"] == userName).ToList();
			if (mine.Count == 0)
			{
				App42LocalStore.Fail(requestCallback, new App42Exception("Scores for the user '" + userName + "' in game '" + gameName + "' do not exist.", 404, App42LocalStore.NO_SCORE));
				return;
			}
			App42LocalStore.Succeed(requestCallback, App42LocalStore.ToGame(gameName, App42LocalStore.Ranked(mine)));
		}

		/// <summary>Sets the value of one score, found by its id on any board.</summary>
		public void EditScoreValueById(string scoreId, double gameScore, App42CallBack requestCallback)
		{
			JsonObject root = App42LocalStore.Load();
			foreach (KeyValuePair<string, JsonNode> game in App42LocalStore.Games(root))
			{
				JsonArray scores = App42LocalStore.Scores(root, game.Key);
				foreach (JsonNode score in scores)
				{
					if ((string)score["scoreId"] == scoreId)
					{
						score["value"] = gameScore;
						App42LocalStore.Save(root);
						App42LocalStore.Succeed(requestCallback, App42LocalStore.ToGame(game.Key, new JsonNode[] { score }));
						return;
					}
				}
			}
			App42LocalStore.Fail(requestCallback, new App42Exception("Score with the id '" + scoreId + "' does not exist.", 404, App42LocalStore.NO_SCORE));
		}

		/// <summary>
		/// The best score of each listed user who has one, best first (the list's order is the
		/// rank); 3010 when none of them has a score.
		/// </summary>
		public void GetTopNRankersByGroup(string gameName, IList<string> userList, App42CallBack requestCallback)
		{
			JsonObject root = App42LocalStore.Load();
			JsonArray scores = App42LocalStore.Scores(root, gameName);
			if (scores == null)
			{
				App42LocalStore.Fail(requestCallback, App42LocalStore.NoSuchGame(gameName));
				return;
			}
			List<JsonNode> best = new List<JsonNode>();
			foreach (JsonNode score in App42LocalStore.Ranked(scores))
			{
				string user = (string)score["userName"];
				if (userList.Contains(user) && !best.Any(b => (string)b["userName"] == user))
				{
					best.Add(score);
				}
			}
			if (best.Count == 0)
			{
				App42LocalStore.Fail(requestCallback, new App42Exception("Scores for the users in game '" + gameName + "' do not exist.", 404, App42LocalStore.NO_SCORE));
				return;
			}
			App42LocalStore.Succeed(requestCallback, App42LocalStore.ToGame(gameName, best));
		}
	}
}
