/*
 * Loads a Tiled level map as text and builds it under this GameObject using X-UniTMX. LoadMap
 * reads the text from Resources, and TestLoadMap reads it from a fixed file URL. Both first clear
 * the previous map's children and mesh. Both then construct a Map with this object as parent and
 * OnMapLoaded as its callback. OnMapLoaded stores the map in TiledMap and forwards it to the
 * caller's callback. The callback lives in a field, so a second load replaces the callback of the
 * first.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using X_UniTMX;
using System;

public class MapLoader : MonoBehaviour {

	public string MapsPath = "Levels";

    public string LevelName = string.Empty;

    public Material defaultMaterial;
	public Material shiningMaterial;

	public int sortingOrder;

	public Action<Map> OnMapFinishedLoading;

	public Map TiledMap	{
		get;
		private set;
	}

	void Start () {
		
	}

	//Remove all child objects and components for map
	void UnloadCurrentMap ()
	{
        // The children are gathered first so the transform is not iterated while it is being
        // changed.
        List<GameObject> children = new List<GameObject>();
        
		foreach (Transform child in transform)
		{
            children.Add(child.gameObject);
		}

        children.ForEach(child => Destroy(child));
        children.Clear();

        MeshFilter mesh = GetComponent<MeshFilter> ();
		if (mesh) {
			Destroy (mesh);
		}

		// Destroy only takes effect at the end of the frame. Detaching now keeps the old children
		// from sitting beside the new map's objects in the meantime.
		this.gameObject.transform.DetachChildren ();
	}

	public void TestLoadMap(Action<Map> onMapFinishedLoading) {
		StartCoroutine (TestLoadMapCo (onMapFinishedLoading));
	}

	IEnumerator TestLoadMapCo(Action<Map> onMapFinishedLoading) {
		OnMapFinishedLoading = onMapFinishedLoading;

		string filePath = "file://d://testlevel.tmx";
		WWW www = new WWW (filePath);
		// The coroutine resumes only once the request finishes. The old map is cleared after that,
		// so it stays visible while the file loads.
		yield return www;
		string levelData = www.text;

		this.UnloadCurrentMap ();

		Map map = new Map ("Test level", levelData, MapsPath, this.gameObject, defaultMaterial, shiningMaterial, sortingOrder, true, OnMapLoaded);
	}

	public void LoadMap(string levelName, Action<Map> onMapFinishedLoading)
	{
        this.OnMapFinishedLoading = onMapFinishedLoading;
        this.LevelName = levelName;

        this.UnloadCurrentMap ();

		// For MapsPath "Levels" and levelName "level_12", this loads "Levels/level_12".
		// Resources.Load returns null when no such TextAsset exists, so levelName must name an
		// existing asset.
		TextAsset mapAsset = Resources.Load<TextAsset> (MapsPath + "/" + levelName);
		Map map = new Map (mapAsset.name, mapAsset.text, MapsPath, this.gameObject, defaultMaterial, shiningMaterial, sortingOrder, true, OnMapLoaded);
	}

	void OnMapLoaded(Map map){
        this.TiledMap = map;
		if (OnMapFinishedLoading != null) {
			OnMapFinishedLoading(map);
		}
	}
}
