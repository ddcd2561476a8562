/*
 * Groups item types with cells for one area; both lists start empty and the area index at 0.
 */
using System.Collections.Generic;

public class ItemPlacingBatchData
{
    public int AreaIndex;
    public List<GameData.ItemType> ItemsList;
    public List<Cell> CellsList;

	public ItemPlacingBatchData()
	{
		CellsList = new List<Cell>();
        ItemsList = new List<GameData.ItemType>();
	    AreaIndex = 0;
	}
}
