/*
 * Stand-in for App42's Game (App42 cloud SDK, com.shephertz.app42.paas.sdk.csharp.game): a score
 * board as the services answer it, with the scores the call concerns (best first where ranked).
 */
using System.Collections.Generic;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	public class Game
	{
		/// <summary>One user's score on a board.</summary>
		public class Score
		{
			private readonly string _scoreId;
			private readonly string _userName;
			private readonly double _value;

			internal Score(string scoreId, string userName, double value)
			{
				_scoreId = scoreId;
				_userName = userName;
				_value = value;
			}

			public string GetScoreId()
			{
				return _scoreId;
			}

			public string GetUserName()
			{
				return _userName;
			}

			public double GetValue()
			{
				return _value;
			}
		}

		private readonly string _name;
		private readonly IList<Score> _scoreList;

		internal Game(string name, IList<Score> scoreList)
		{
			_name = name;
			_scoreList = scoreList;
		}

		public string GetName()
		{
			return _name;
		}

		public IList<Score> GetScoreList()
		{
			return _scoreList;
		}
	}
}
