/*
 * Stand-in for App42's ServiceAPI (App42 cloud SDK, com.shephertz.app42.paas.sdk.csharp): builds the
 * game services. The keys are kept but not checked: the stand-in services work on this machine
 * only (see App42LocalStore).
 */
using com.shephertz.app42.paas.sdk.csharp.game;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public class ServiceAPI
	{
		private readonly string _apiKey;
		private readonly string _secretKey;

		public ServiceAPI(string apiKey, string secretKey)
		{
			_apiKey = apiKey;
			_secretKey = secretKey;
		}

		public ScoreBoardService BuildScoreBoardService()
		{
			return new ScoreBoardService();
		}

		public GameService BuildGameService()
		{
			return new GameService();
		}
	}
}
