/*
 * Part of the social network stand-in (a sign-in service with friends and app requests, in place
 * of the social network's SDK): one person on the network, the player or a friend.
 */
namespace Social
{
	public class SocialUser
	{
		public string Id;
		public string Name;

		/// <summary>
		/// The friend plays the game too (may get lives and artifacts; others may be invited).
		/// </summary>
		public bool PlaysGame;

		public SocialUser(string id, string name, bool playsGame)
		{
			Id = id;
			Name = name;
			PlaysGame = playsGame;
		}
	}
}
