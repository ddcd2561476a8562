/*
 * One friend from the social network: id, shown name, whether the friend plays the game (invited
 * and joined) and the friend's score on the level being looked at.
 */
using System;

[Serializable]
public class FacebookFriend
{
	public string id;
	public string name;

	/// <summary>
	/// The friend plays the game; others may only be invited.
	/// </summary>
	public bool isInvited;

	/// <summary>
	/// The friend's score on the current level's leaderboard.
	/// </summary>
	public double currentScore;

	public FacebookFriend(string id, string name, bool isInvited)
	{
		this.id = id;
		this.name = name;
		this.isInvited = isInvited;
		currentScore = 0;
	}
}
