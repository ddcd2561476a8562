/*
 * Maps names to sprites: ReformKeeper pairs both lists by index, stopping at the shorter one, and
 * GetSprite returns null for unknown names.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpritesKeeper : MonoBehaviour 
{
	public List<Sprite> Sprites;
	public List<string> Names;
	Dictionary<string,Sprite> Dict;
	private void Awake()
	{
		Dict = new Dictionary<string,Sprite>();
		ReformKeeper();
	}
	
	public void ReformKeeper()
	{
		Dict.Clear();
		int min = Mathf.Min (Sprites.Count, Names.Count);
		if (min == 0)
			return;
		for (int i = 0; i < min; i++) 
		{
			// A name listed twice makes Dictionary.Add throw, which aborts the rest of the
			// rebuild.
			Dict.Add(Names[i], Sprites[i]);
		}
	}
	
	public Sprite GetSprite(string name)
	{
		Sprite res = null;
		Dict.TryGetValue(name, out res);
		return res;
	}
	
}
