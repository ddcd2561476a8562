/*
 * Stand-in for App42's GameService (App42 cloud SDK, com.shephertz.app42.paas.sdk.csharp.game):
 * creates score boards in the local store (App42LocalStore). Answers on the next frame.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	public class GameService
	{
		internal GameService()
		{
		}

		/// <summary>Makes an empty board; error 3001 when it exists already.</summary>
		public void CreateGame(string gameName, string gameDescription, App42CallBack requestCallback)
		{
			JsonObject root = App42LocalStore.Load();
			if (App42LocalStore.Scores(root, gameName) != null)
			{
				App42LocalStore.Fail(requestCallback, new App42Exception("Game with the name '" + gameName + "' already exists.", 400, App42LocalStore.GAME_EXISTS));
				return;
			}
			JsonObject game = new JsonObject();
			game["description"] = gameDescription;
			game["scores"] = new JsonArray();
			App42LocalStore.Games(root)[gameName] = game;
			App42LocalStore.Save(root);
			App42LocalStore.Succeed(requestCallback, new Game(gameName, new List<Game.Score>()));
		}
	}
}
