/*
 * Small general C# helpers that do not need the engine.
 */
using System.Collections.Generic;

public static class SharpTools
{
	/// <summary>
	/// Shuffles the list in place (Fisher-Yates), every order equally likely.
	/// </summary>
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
