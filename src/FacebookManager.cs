/*
 * The game's side of the social network (GameManager.Instance.Facebook): logging in and out, the
 * player's id, name and avatar, the friends list, requests to friends (lives, artifacts, invites)
 * and the requests they sent, and keeping the settings save online for a logged-in player. It
 * talks to the network through its SDK (here the stand-in Social.SocialNetwork); a session left
 * open by an earlier run is taken up when the manager is made.
 */
using System;
using System.Collections.Generic;
using Social;
using UnityEngine;
using UnityEngine.Events;

public class FacebookManager
{
	private const string LOGIN_SUCCESSFUL = "Succesfull";
	private const string LOGIN_FAILED = "Fail";

	private bool _isLoggedIn;
	private string _myId;
	private string _myName;

	/// <summary>
	/// The player's friends, those who play the game and those who may be invited.
	/// </summary>
	public List<FacebookFriend> FriendsList { get; private set; }

	public FacebookManager()
	{
		_isLoggedIn = false;
		_myId = string.Empty;
		_myName = string.Empty;
		FriendsList = new List<FacebookFriend>();

		if (SocialNetwork.IsSignedIn)
		{
			OpenSession();
		}
	}

	public bool IsLoggedIn()
	{
		return _isLoggedIn;
	}

	/// <summary>
	/// The player's id on the network, empty while logged out.
	/// </summary>
	public string GetMyID()
	{
		return _myId;
	}

	/// <summary>
	/// How many friends play the game.
	/// </summary>
	public int InvitedFriendsCount()
	{
		int count = 0;
		foreach (FacebookFriend friend in FriendsList)
		{
			if (friend.isInvited)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The id of the friend with that shown name, empty when none has it.
	/// </summary>
	public string ConvertNameToID(string name)
	{
		foreach (FacebookFriend friend in FriendsList)
		{
			if (friend.name == name)
			{
				return friend.id;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Starts the login; the outcome comes through OnFacebookLoginEvent and OnFacebookLoginClosed.
	/// A successful login loads the settings again, taking the save kept online when it is newer.
	/// </summary>
	public void Login()
	{
		if (_isLoggedIn)
		{
			SendEventAfterLogin(LOGIN_SUCCESSFUL);
			return;
		}

		SocialNetwork.LogIn(accepted =>
		{
			if (!accepted || !OpenSession())
			{
				SendEventAfterLogin(LOGIN_FAILED);
				return;
			}

			ZPlayerSettings settings = Singleton<GameManager>.Instance.Settings;
			settings.SaveLocal();
			settings.Load();
			Singleton<GameManager>.Instance.EventManager.CallOnUserChangedEvent(new EventData("OnUserChangedEvent"));
		});
	}

	/// <summary>
	/// Asks the network for the player's shown name, for a logged-in player; a player still named
	/// "default" takes it.
	/// </summary>
	public void GetFBUserName()
	{
		if (!_isLoggedIn)
		{
			return;
		}
		SocialUser me = SocialNetwork.Player;
		if (me != null)
		{
			_myName = me.Name;
			ZPlayerSettings settings = Singleton<GameManager>.Instance.Settings;
			if (settings.User.Name == "default")
			{
				settings.RenameUser(_myName);
			}
		}
	}

	public string GetAvatarURL(string facebookId)
	{
		if (string.IsNullOrEmpty(facebookId))
		{
			return string.Empty;
		}
		return SocialNetwork.PictureUrl(facebookId);
	}

	public void SendLife(List<string> names)
	{
		SendLives(NamesToIds(names));
	}

	public void SendLife(string facebookId)
	{
		SendLives(new List<string> { facebookId });
	}

	public void AskLife(List<string> names)
	{
		foreach (string id in NamesToIds(names))
		{
			SocialNetwork.SendRequest(SocialRequest.ASK_LIFE, id, string.Empty);
		}
	}

	/// <summary>
	/// Gives a spare copy of the artifact to the first friend named, for a trade ticket.
	/// </summary>
	public void SendArtifact(List<string> names, GameData.ItemType artifact)
	{
		UserData user = Singleton<GameManager>.Instance.Player;
		if (artifact == GameData.ItemType.None || user.GetArtefactItemsCount(artifact) < 1 || user.TradeTickets < 1)
		{
			Debug.Log("No " + artifact + " or no trade ticket to send.");
			return;
		}

		foreach (string id in NamesToIds(names))
		{
			if (SocialNetwork.SendRequest(SocialRequest.ARTIFACT, id, artifact.ToString()) != null)
			{
				int left = user.GetArtefactItemsCount(artifact) - 1;
				if (left > 0)
				{
					user.ArtefactItems[artifact] = left;
				}
				else
				{
					user.ArtefactItems.Remove(artifact);
				}
				user.TradeTickets--;
				SaveSettings();
				return;
			}
		}
	}

	public void SendInvite(List<string> names)
	{
		foreach (string id in NamesToIds(names))
		{
			SocialNetwork.SendRequest(SocialRequest.INVITE, id, string.Empty);
		}
	}

	/// <summary>
	/// Loads the player's settings save from the network (falling back to the local one).
	/// </summary>
	public void InitUserDataFB(string localData)
	{
		StandaloneSavedData local = Parse(localData);
		string onlineData;
		long onlineTimeStamp;
		StandaloneSavedData online = null;
		if (SocialNetwork.LoadSave(out onlineData, out onlineTimeStamp))
		{
			online = Parse(onlineData);
		}

		StandaloneSavedData chosen = local;
		if (online != null && (local == null || online.SaveTimeStamp > local.SaveTimeStamp))
		{
			Debug.Log("SETTINGS: The save kept online is newer, loading it.");
			chosen = online;
		}

		if (chosen == null)
		{
			Debug.LogWarning("SETTINGS: No readable save, local or online.");
			SendEventAfterLogin(LOGIN_FAILED);
			return;
		}

		Singleton<GameManager>.Instance.Settings.LoadSettingsFromSavedData(chosen);
	}

	/// <summary>
	/// Keeps the compressed settings save online, when it is newer than the one kept there.
	/// </summary>
	public void SaveUserDataFB(string data, UnityAction<bool> callback)
	{
		StoreOnline(data, callback, false);
	}

	/// <summary>
	/// Keeps the compressed settings save online, replacing the one kept there.
	/// </summary>
	public void SaveUserDataFBForce(string data, UnityAction<bool> callback)
	{
		StoreOnline(data, callback, true);
	}

	/// <summary>
	/// Removes the player's save kept online (the settings are being reset, or the player leaves
	/// the network) and ends the session.
	/// </summary>
	public void ClearUserDataFB()
	{
		if (!_isLoggedIn)
		{
			return;
		}
		SocialNetwork.DeleteSave();
		SocialNetwork.LogOut();

		_isLoggedIn = false;
		_myId = string.Empty;
		_myName = string.Empty;
		FriendsList.Clear();
	}

	/// <summary>
	/// Announces the end of a login (result "Succesfull" or a failure) to the windows.
	/// </summary>
	public void SendEventAfterLogin(string result)
	{
		Debug.Log("Social network login: " + result);

		EventData closed = new EventData("OnFacebookLoginClosed");
		closed.Data["Result"] = result;
		Singleton<GameManager>.Instance.EventManager.CallOnFacebookLoginClosed(closed);

		EventData login = new EventData("OnFacebookLoginEvent");
		login.Data["Result"] = result;
		Singleton<GameManager>.Instance.EventManager.CallOnFacebookLoginEvent(login);
	}

	/// <summary>
	/// Looks for requests from friends (lives, artifacts) and applies them; with lifeOnly only the
	/// lives. Lives are taken while the hearts are not full, the others wait. A friend's ask for a
	/// life opens the send-life window with that friend chosen, one ask at a time when no window
	/// is open.
	/// </summary>
	public void WaitAndCheckAppRequests(bool lifeOnly)
	{
		if (!_isLoggedIn)
		{
			return;
		}

		GameManager gm = Singleton<GameManager>.Instance;
		UserData user = gm.Player;
		int room = Consts.MAX_LIVES_COUNT - user.Lives;
		int lives = 0;
		bool askTaken = false;
		bool canOpenWindow = gm.GameFlow == null || !gm.GameFlow.IsSomeWindow();

		List<SocialRequest> requests = SocialNetwork.TakeRequests(request =>
		{
			switch (request.Type)
			{
				case SocialRequest.LIFE:
					if (lives < room)
					{
						lives++;
						return true;
					}
					return false;
				case SocialRequest.ARTIFACT:
				case SocialRequest.INVITE:
					return !lifeOnly;
				case SocialRequest.ASK_LIFE:
					if (!lifeOnly && canOpenWindow && !askTaken)
					{
						askTaken = true;
						return true;
					}
					return false;
				default:
					return false;
			}
		});
		if (requests.Count == 0)
		{
			return;
		}

		foreach (SocialRequest request in requests)
		{
			string from = FriendName(request.From);
			switch (request.Type)
			{
				case SocialRequest.LIFE:
					Debug.Log("A life from " + from + ".");
					break;
				case SocialRequest.ARTIFACT:
					GameData.ItemType artifact = GameData.GetInventoryItemFromString(request.Data);
					if (GameData.IsItemArtefact(artifact))
					{
						user.AddArtefactItem(artifact);
						Debug.Log("The artifact " + artifact + " from " + from + ".");
					}
					break;
				case SocialRequest.ASK_LIFE:
					Debug.Log(from + " asks for a life.");
					EventData ask = new EventData("OnOpenFormNeededEvent");
					ask.Data["form"] = UIConsts.FORM_ID.SELECTFRIENDS_WINDOW;
					ask.Data["WindowMode"] = SelectFriendsUIController.WindowMode.SendLife;
					ask.Data["PreselectedUser"] = from;
					gm.EventManager.CallOnOpenFormNeededEvent(ask);
					break;
			}
		}

		if (lives > 0)
		{
			user.Lives = Mathf.Min(Consts.MAX_LIVES_COUNT, user.Lives + lives);
			EventData livesData = new EventData("OnLivesCountChangedEvent");
			livesData.Data["EffectText"] = lives;
			livesData.Data["sign"] = "+";
			gm.EventManager.CallOnLivesCountChangedEvent(livesData);
		}
		SaveSettings();
	}

	/// <summary>
	/// Takes up the network's session: the player's id and name and the friends list.
	/// </summary>
	private bool OpenSession()
	{
		SocialUser me = SocialNetwork.Player;
		if (me == null || string.IsNullOrEmpty(me.Id))
		{
			return false;
		}

		_isLoggedIn = true;
		_myId = me.Id;
		_myName = me.Name;

		FriendsList.Clear();
		foreach (SocialUser friend in SocialNetwork.Friends())
		{
			FriendsList.Add(new FacebookFriend(friend.Id, friend.Name, friend.PlaysGame));
		}
		return true;
	}

	private List<string> NamesToIds(List<string> names)
	{
		List<string> ids = new List<string>();
		if (names == null)
		{
			return ids;
		}
		foreach (string name in names)
		{
			string id = ConvertNameToID(name);
			if (!string.IsNullOrEmpty(id) && !ids.Contains(id))
			{
				ids.Add(id);
			}
		}
		return ids;
	}

	private string FriendName(string id)
	{
		foreach (FacebookFriend friend in FriendsList)
		{
			if (friend.id == id)
			{
				return friend.name;
			}
		}
		return id;
	}

	/// <summary>
	/// A life to each friend who plays; each is remembered so that one life a day goes to them.
	/// </summary>
	private void SendLives(List<string> ids)
	{
		if (!_isLoggedIn)
		{
			return;
		}
		UserData user = Singleton<GameManager>.Instance.Player;
		bool sent = false;
		foreach (string id in ids)
		{
			if (!string.IsNullOrEmpty(id) && SocialNetwork.SendRequest(SocialRequest.LIFE, id, string.Empty) != null)
			{
				user.UpdateLifeReceiver(id);
				sent = true;
			}
		}
		if (sent)
		{
			// The play window's envelopes follow the lives sent.
			Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(new EventData("OnLivesCountChangedEvent"));
			SaveSettings();
		}
	}

	private void StoreOnline(string data, UnityAction<bool> callback, bool force)
	{
		bool stored = false;
		if (_isLoggedIn)
		{
			StandaloneSavedData saved = Parse(data);
			long timeStamp = saved != null ? saved.SaveTimeStamp : DateTime.Now.Ticks;

			string onlineData;
			long onlineTimeStamp;
			if (!force && SocialNetwork.LoadSave(out onlineData, out onlineTimeStamp) && onlineTimeStamp > timeStamp)
			{
				Debug.Log("SETTINGS: The save kept online is newer; it stays.");
				stored = true;
			}
			else
			{
				stored = SocialNetwork.StoreSave(data, timeStamp);
				if (stored)
				{
					Singleton<GameManager>.Instance.Player.LastOnlineSaveTimeStamp = timeStamp;
				}
			}
		}
		if (callback != null)
		{
			callback.Invoke(stored);
		}
	}

	private static StandaloneSavedData Parse(string data)
	{
		if (string.IsNullOrEmpty(data))
		{
			return null;
		}
		try
		{
			return JsonUtility.FromJson<StandaloneSavedData>(GZipHelper.Decompress(data));
		}
		catch (Exception e)
		{
			Debug.Log("SETTINGS: A save could not be read: " + e.Message);
			return null;
		}
	}

	private static void SaveSettings()
	{
		Singleton<GameManager>.Instance.Settings.Save(success =>
		{
			if (!success)
			{
				Debug.LogError("Success=false");
			}
		});
	}
}
