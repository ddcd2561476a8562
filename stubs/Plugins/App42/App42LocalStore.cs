/*
 * Part of the App42 stand-in (App42 cloud SDK): the score boards kept on this machine in one JSON
 * file, {"games": {NAME: {"description": ..., "scores": [{"scoreId", "userName", "value",
 * "createdOn"}]}}}. FilePath says where (default "app42-scores.json" in the working folder); the
 * host and tests may set it. The file is read on every call and written on every change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using com.shephertz.app42.paas.sdk.csharp.game;
using UnityEngine;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public static class App42LocalStore
	{
		public static string FilePath = "app42-scores.json";

		internal const int GAME_EXISTS = 3001;
		internal const int NO_SUCH_GAME = 3002;
		internal const int NO_SCORE = 3010;

		internal static JsonObject Load()
		{
			JsonObject root = null;
			if (File.Exists(FilePath))
			{
				try
				{
					root = JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject;
				}
				catch (JsonException e)
				{
					Debug.LogWarning("App42 stand-in: " + FilePath + " is not valid JSON, starting empty: " + e.Message);
				}
			}
			if (root == null)
			{
				root = new JsonObject();
			}
			if (!(root["games"] is JsonObject))
			{
				root["games"] = new JsonObject();
			}
			return root;
		}

		internal static void Save(JsonObject root)
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
		}

		internal static JsonObject Games(JsonObject root)
		{
			return (JsonObject)root["games"];
		}

		/// <summary>The board's scores, or null when there is no such board.</summary>
		internal static JsonArray Scores(JsonObject root, string gameName)
		{
			JsonObject game = gameName != null ? Games(root)[gameName] as JsonObject : null;
			if (game == null)
			{
				return null;
			}
			if (!(game["scores"] is JsonArray))
			{
				game["scores"] = new JsonArray();
			}
			return (JsonArray)game["scores"];
		}

		internal static Game.Score ToScore(JsonNode score)
		{
			return new Game.Score((string)score["scoreId"], (string)score["userName"], (double)score["value"]);
		}

		/// <summary>Best value first; equal values keep the earlier score first.</summary>
		internal static List<JsonNode> Ranked(IEnumerable<JsonNode> scores)
		{
			return scores.OrderByDescending(score => (double)score["value"]).ToList();
		}

		internal static Game ToGame(string gameName, IEnumerable<JsonNode> scores)
		{
			List<Game.Score> list = new List<Game.Score>();
			foreach (JsonNode score in scores)
			{
				list.Add(ToScore(score));
			}
			return new Game(gameName, list);
		}

		internal static App42Exception NoSuchGame(string gameName)
		{
			return new App42Exception("Game with the name '" + gameName + "' does not exist.", 404, NO_SUCH_GAME);
		}

		internal static void Succeed(App42CallBack callBack, object response)
		{
			CallbackRunner.Post(() =>
			{
				if (callBack != null)
				{
					callBack.OnSuccess(response);
				}
			});
		}

		internal static void Fail(App42CallBack callBack, App42Exception exception)
		{
			Debug.Log("App42 stand-in: " + exception.Message);
			CallbackRunner.Post(() =>
			{
				if (callBack != null)
				{
					callBack.OnException(exception);
				}
			});
		}
	}
}
