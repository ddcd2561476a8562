/*
 * Serializable save record for one map point: its earned stars, state and flags, plus the indices
 * of veins, chests and rocks already used up. The constructor creates all three lists, so new
 * instances never start with null lists.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MapPointData 
{
	public string Id;

	public int Stars;

	public int State;
	
	public bool Badge;

	public bool AnimationShowed;

	public int MaxPoints;
	
	public List<int> DepletedResourceVeins;
	
	public List<int> OpenedTreasureChests;
	
	public List<int> DestroyedRocks;

	public MapPointData() : base()
	{
		DepletedResourceVeins = new List<int>();
		OpenedTreasureChests = new List<int>();
		DestroyedRocks = new List<int>();
	}
}
