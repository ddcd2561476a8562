/*
 * The game's side of the social network (GameManager.Instance.Facebook): logging in and out, the
 * player's id, name and avatar, the friends list, requests to friends (lives, artifacts, invites)
 * and the requests they sent, and keeping the settings save online for a logged-in player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class FacebookManager
{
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
	/// </summary>
	public void Login()
	{
		throw new System.NotImplementedException("FacebookManager.Login");
	}

	/// <summary>
	/// Asks the network for the player's shown name, for a logged-in player.
	/// </summary>
	public void GetFBUserName()
	{
		if (!_isLoggedIn)
		{
			return;
		}
		throw new System.NotImplementedException("FacebookManager.GetFBUserName");
	}

	public string GetAvatarURL(string facebookId)
	{
		throw new System.NotImplementedException("FacebookManager.GetAvatarURL");
	}

	public void SendLife(List<string> names)
	{
		throw new System.NotImplementedException("FacebookManager.SendLife");
	}

	public void SendLife(string facebookId)
	{
		throw new System.NotImplementedException("FacebookManager.SendLife");
	}

	public void AskLife(List<string> names)
	{
		throw new System.NotImplementedException("FacebookManager.AskLife");
	}

	public void SendArtifact(List<string> names, GameData.ItemType artifact)
	{
		throw new System.NotImplementedException("FacebookManager.SendArtifact");
	}

	public void SendInvite(List<string> names)
	{
		throw new System.NotImplementedException("FacebookManager.SendInvite");
	}

	/// <summary>
	/// Loads the player's settings save from the network (falling back to the local one).
	/// </summary>
	public void InitUserDataFB(string localData)
	{
		throw new System.NotImplementedException("FacebookManager.InitUserDataFB");
	}

	/// <summary>
	/// Keeps the compressed settings save online, when it is newer than the one kept there.
	/// </summary>
	public void SaveUserDataFB(string data, UnityAction<bool> callback)
	{
		throw new System.NotImplementedException("FacebookManager.SaveUserDataFB");
	}

	/// <summary>
	/// Keeps the compressed settings save online, replacing the one kept there.
	/// </summary>
	public void SaveUserDataFBForce(string data, UnityAction<bool> callback)
	{
		throw new System.NotImplementedException("FacebookManager.SaveUserDataFBForce");
	}

	/// <summary>
	/// Removes the player's save kept online (the settings are being reset).
	/// </summary>
	public void ClearUserDataFB()
	{
		if (!_isLoggedIn)
		{
			return;
		}
		throw new System.NotImplementedException("FacebookManager.ClearUserDataFB");
	}

	/// <summary>
	/// Announces the end of a login (result "Succesfull" or a failure) to the windows.
	/// </summary>
	public void SendEventAfterLogin(string result)
	{
		throw new System.NotImplementedException("FacebookManager.SendEventAfterLogin");
	}

	/// <summary>
	/// Looks for requests from friends (lives, artifacts) and applies them; with lifeOnly only the
	/// lives.
	/// </summary>
	public void WaitAndCheckAppRequests(bool lifeOnly)
	{
		if (!_isLoggedIn)
		{
			return;
		}
		throw new System.NotImplementedException("FacebookManager.WaitAndCheckAppRequests");
	}
}
