/*
 * Part of the social network stand-in (a sign-in service with friends and app requests, in place
 * of the social network's SDK): an app request from one player to another: a life, an ask for a
 * life, an artifact (Data names it) or an invitation to the game.
 */
namespace Social
{
	public class SocialRequest
	{
		public const string LIFE = "life";
		public const string ASK_LIFE = "askLife";
		public const string ARTIFACT = "artifact";
		public const string INVITE = "invite";

		public string Id;
		public string Type;
		public string From;
		public string To;
		public string Data;

		public SocialRequest(string id, string type, string from, string to, string data)
		{
			Id = id;
			Type = type;
			From = from;
			To = to;
			Data = data;
		}
	}
}
