/*
 * Part of the social network stand-in (a sign-in service with friends and app requests, in place
 * of the social network's SDK): the network as this machine keeps it, one JSON file:
 *   {"player": {"id", "name"}, "signedIn": bool, "acceptLogin": bool,
 *    "friends": [{"id", "name", "playsGame"}],
 *    "requests": [{"id", "type", "from", "to", "data"}],
 *    "save": {"data", "timestamp"}}
 * A missing file is a player "Player" (id 100000) with three friends, not signed in; it is
 * written on the first change. The file is read on every call and written on every change.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Social
{
	internal static class SocialStore
	{
		internal static JsonObject Load()
		{
			JsonObject root = null;
			string path = SocialNetwork.FilePath;
			if (File.Exists(path))
			{
				try
				{
					root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
				}
				catch (JsonException e)
				{
					Debug.LogWarning("Social stand-in: " + path + " is not valid JSON, using the defaults: " + e.Message);
				}
			}
			if (root == null)
			{
				root = Defaults();
			}
			if (!(root["player"] is JsonObject))
			{
				root["player"] = User("100000", "Player", true);
			}
			if (!(root["friends"] is JsonArray))
			{
				root["friends"] = new JsonArray();
			}
			if (!(root["requests"] is JsonArray))
			{
				root["requests"] = new JsonArray();
			}
			return root;
		}

		internal static void Save(JsonObject root)
		{
			string path = Path.GetFullPath(SocialNetwork.FilePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
		}

		internal static bool Flag(JsonObject root, string name, bool fallback)
		{
			JsonValue value = root[name] as JsonValue;
			bool flag;
			return value != null && value.TryGetValue(out flag) ? flag : fallback;
		}

		internal static string Text(JsonNode node, string name)
		{
			JsonValue value = node != null ? node[name] as JsonValue : null;
			if (value == null)
			{
				return string.Empty;
			}
			string text;
			return value.TryGetValue(out text) ? text : value.ToJsonString().Trim('"');
		}

		internal static SocialUser ToUser(JsonNode node)
		{
			JsonValue plays = node["playsGame"] as JsonValue;
			bool playsGame;
			return new SocialUser(Text(node, "id"), Text(node, "name"), plays == null || !plays.TryGetValue(out playsGame) || playsGame);
		}

		internal static SocialRequest ToRequest(JsonNode node)
		{
			return new SocialRequest(Text(node, "id"), Text(node, "type"), Text(node, "from"), Text(node, "to"), Text(node, "data"));
		}

		internal static JsonObject FromRequest(SocialRequest request)
		{
			JsonObject node = new JsonObject();
			node["id"] = request.Id;
			node["type"] = request.Type;
			node["from"] = request.From;
			node["to"] = request.To;
			node["data"] = request.Data ?? string.Empty;
			node["sentOn"] = DateTime.UtcNow.ToString("o");
			return node;
		}

		private static JsonObject User(string id, string name, bool playsGame)
		{
			JsonObject user = new JsonObject();
			user["id"] = id;
			user["name"] = name;
			user["playsGame"] = playsGame;
			return user;
		}

		private static JsonObject Defaults()
		{
			JsonObject root = new JsonObject();
			JsonObject player = User("100000", "Player", true);
			player.Remove("playsGame");
			root["player"] = player;
			root["signedIn"] = false;
			root["acceptLogin"] = true;
			root["friends"] = new JsonArray(
				User("100001", "Anna", true),
				User("100002", "Boris", true),
				User("100003", "Clara", false));
			root["requests"] = new JsonArray();
			return root;
		}
	}
}
