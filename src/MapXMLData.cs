/*
 * Serializable map layout data: point items, background pieces, zones, per-level backgrounds, fake
 * point percentages and boat offsets, grouped under MapData. PrepareConnections turns each item's
 * PrevId into a forward link list, so later points can be found from earlier ones.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MapItemData 
{
	public string PrevId;

	public string Id;
	
	public string Level;
	
	public string Type;
	
	public float X;
	
	public float Y;
	
	public int Stars;
	
	public int State;
	
	public float Dz;

	public bool AnimationShowed;
}

[System.Serializable]
public class MapBackData
{
	public string Name;
	
	public float X;
	
	public float Y;
}

[System.Serializable]
public class MapZoneData
{
	public string Id;
	
	public int PointA;
	
	public int PointB;
	
	public int GateA;
	
	public int GateB;
}

[System.Serializable]
public class MapLevelsBackData
{
	public string Id;
	
	public int PointA;
	
	public int PointB;
	
	public string BackId; 
}

[System.Serializable]
public class FakePointsData 
{
	public int Top;
	
	public List<float> Percentages;
}
[System.Serializable]
public class MapBoatData 
{
	public string BoatName;
	
	public int Dir;
	
	public float Dx;
	
	public float Dy;
}

[System.Serializable]
public class MapData 
{
	public float Width;

	public float Height;

	public float StartX;
	
	public float StartY;

	public List<MapItemData> Items = new List<MapItemData>();

	public List<MapBackData> Backs = new List<MapBackData>();

	/// <summary>
	/// Maps each item id to the ids whose PrevId names it. It is filled only by PrepareConnections.
	/// </summary>
	public Dictionary<string, List<string>> Connections = new Dictionary<string, List<string>>();
	
	public List<MapZoneData> Zones = new List<MapZoneData>();
	
	public List<MapLevelsBackData> BacksData = new List<MapLevelsBackData> ();

	public void AddItemData(MapItemData itemData)
	{

		this.Items.Add(itemData);
	}

	public void AddBackData(MapBackData backData)
	{
		
		this.Backs.Add(backData);
	}
	
	/// <summary>
	/// Items A (PrevId empty), B and C (both with PrevId A) give A: [B, C], B: [], C: []. The first
	/// pass replaces each list, so calling this again rebuilds the links without duplicates.
	/// </summary>
	public void PrepareConnections()
	{
		
		for (int i = 0; i < this.Items.Count; i++)
		{
			this.Connections[this.Items[i].Id] = new List<string>();
		}
		
		for (int i = 0; i < this.Items.Count; i++)
		{
			MapItemData idata = this.Items[i];
			
			// A non-empty PrevId must be the Id of some item; otherwise the indexer throws
			// KeyNotFoundException.
			if (idata.PrevId != string.Empty)
			{
				this.Connections[idata.PrevId].Add(idata.Id);
			}
		}
	}
}
