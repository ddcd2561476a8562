/*
 * A level left in the middle and saved to be resumed: the board's state and the obstacle items
 * collected so far in it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SavedLevelData
{
	public MatchBoardData BoardData;
	public List<string> CollectedOBItems;

	public SavedLevelData()
	{
		BoardData = null;
		CollectedOBItems = new List<string>();
	}
}
