/*
 * Stand-in for the social network's SDK: a sign-in service on this machine. It logs in the local
 * player named in its file (SocialStore: player, friends, app requests, the save kept online),
 * lists the player's friends, gives everyone the same blank profile picture, records the app
 * requests the player sends to friends (and prints them) and hands out, once, the requests
 * addressed to the player. FilePath is the file: $SOCIAL_FILE, else "social.json" in the working
 * folder. A login answers on the next frame, as the network's dialog would; it is accepted unless
 * the file says "acceptLogin": false, and the session lasts ("signedIn") until LogOut.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Social
{
	public static class SocialNetwork
	{
		public static string FilePath = Environment.GetEnvironmentVariable("SOCIAL_FILE") ?? "social.json";

		/// <summary>
		/// A session from an earlier login is still open.
		/// </summary>
		public static bool IsSignedIn
		{
			get { return SocialStore.Flag(SocialStore.Load(), "signedIn", false); }
		}

		/// <summary>
		/// Shows the login dialog; on the next frame answer gets true when the player logged in,
		/// false when the login was refused.
		/// </summary>
		public static void LogIn(Action<bool> answer)
		{
			CallbackRunner.Post(() =>
			{
				JsonObject root = SocialStore.Load();
				bool accepted = SocialStore.Flag(root, "acceptLogin", true);
				if (accepted)
				{
					root["signedIn"] = true;
					SocialStore.Save(root);
					Debug.Log("Social stand-in: " + SocialStore.Text(root["player"], "name") + " logged in.");
				}
				else
				{
					Debug.Log("Social stand-in: the login was refused.");
				}
				if (answer != null)
				{
					answer(accepted);
				}
			});
		}

		public static void LogOut()
		{
			JsonObject root = SocialStore.Load();
			if (SocialStore.Flag(root, "signedIn", false))
			{
				root["signedIn"] = false;
				SocialStore.Save(root);
				Debug.Log("Social stand-in: logged out.");
			}
		}

		/// <summary>
		/// The logged-in player, null while nobody is logged in.
		/// </summary>
		public static SocialUser Player
		{
			get
			{
				JsonObject root = SocialStore.Load();
				return SocialStore.Flag(root, "signedIn", false) ? SocialStore.ToUser(root["player"]) : null;
			}
		}

		/// <summary>
		/// The player's friends, empty while nobody is logged in.
		/// </summary>
		public static List<SocialUser> Friends()
		{
			List<SocialUser> friends = new List<SocialUser>();
			JsonObject root = SocialStore.Load();
			if (SocialStore.Flag(root, "signedIn", false))
			{
				foreach (JsonNode friend in (JsonArray)root["friends"])
				{
					if (friend != null)
					{
						friends.Add(SocialStore.ToUser(friend));
					}
				}
			}
			return friends;
		}

		/// <summary>
		/// Where a user's profile picture is (a file:// address).
		/// </summary>
		public static string PictureUrl(string userId)
		{
			return new Uri(SocialPicture.Path()).AbsoluteUri;
		}

		/// <summary>
		/// Sends an app request from the player to a friend; returns its id, or null when nobody is
		/// logged in or the receiver is not a friend.
		/// </summary>
		public static string SendRequest(string type, string toId, string data)
		{
			JsonObject root = SocialStore.Load();
			if (!SocialStore.Flag(root, "signedIn", false))
			{
				return null;
			}
			SocialUser friend = null;
			foreach (JsonNode node in (JsonArray)root["friends"])
			{
				if (node != null && SocialStore.Text(node, "id") == toId)
				{
					friend = SocialStore.ToUser(node);
				}
			}
			if (friend == null)
			{
				Debug.LogWarning("Social stand-in: no friend with id " + toId + ".");
				return null;
			}
			SocialRequest request = new SocialRequest(Guid.NewGuid().ToString("N"), type, SocialStore.Text(root["player"], "id"), toId, data);
			((JsonArray)root["requests"]).Add(SocialStore.FromRequest(request));
			SocialStore.Save(root);
			Debug.Log("Social stand-in: request '" + type + "'" + (string.IsNullOrEmpty(data) ? "" : " (" + data + ")") + " sent to " + friend.Name + " (" + toId + ").");
			return request.Id;
		}

		/// <summary>
		/// Hands out the requests addressed to the player that which accepts and removes them from
		/// the network; the others stay.
		/// </summary>
		public static List<SocialRequest> TakeRequests(Predicate<SocialRequest> which)
		{
			List<SocialRequest> taken = new List<SocialRequest>();
			JsonObject root = SocialStore.Load();
			if (!SocialStore.Flag(root, "signedIn", false))
			{
				return taken;
			}
			string me = SocialStore.Text(root["player"], "id");
			JsonArray requests = (JsonArray)root["requests"];
			for (int i = 0; i < requests.Count; i++)
			{
				if (requests[i] == null)
				{
					continue;
				}
				SocialRequest request = SocialStore.ToRequest(requests[i]);
				if (request.To == me && (which == null || which(request)))
				{
					taken.Add(request);
					requests.RemoveAt(i);
					i--;
				}
			}
			if (taken.Count > 0)
			{
				SocialStore.Save(root);
			}
			return taken;
		}

		/// <summary>
		/// The save the player keeps online; false when there is none or nobody is logged in.
		/// </summary>
		public static bool LoadSave(out string data, out long timestamp)
		{
			data = null;
			timestamp = 0;
			JsonObject root = SocialStore.Load();
			JsonObject save = root["save"] as JsonObject;
			if (!SocialStore.Flag(root, "signedIn", false) || save == null)
			{
				return false;
			}
			data = SocialStore.Text(save, "data");
			long.TryParse(SocialStore.Text(save, "timestamp"), out timestamp);
			return !string.IsNullOrEmpty(data);
		}

		/// <summary>
		/// Keeps the player's save online, replacing the one there; false when nobody is logged in.
		/// </summary>
		public static bool StoreSave(string data, long timestamp)
		{
			JsonObject root = SocialStore.Load();
			if (!SocialStore.Flag(root, "signedIn", false))
			{
				return false;
			}
			JsonObject save = new JsonObject();
			save["data"] = data;
			save["timestamp"] = timestamp;
			root["save"] = save;
			SocialStore.Save(root);
			return true;
		}

		public static void DeleteSave()
		{
			JsonObject root = SocialStore.Load();
			if (SocialStore.Flag(root, "signedIn", false) && root.Remove("save"))
			{
				SocialStore.Save(root);
			}
		}
	}
}
