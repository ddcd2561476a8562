/*
 * Indexes the inspector-assigned prefabs by GameObject name on Awake; a later prefab with the same
 * name replaces an earlier one, and GetPrefab returns null for unknown names.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchPrefabsCache : MonoBehaviour
{
    public GameObject[] Prefabs;
    private Dictionary<string, GameObject> _prefabs;

    private void Awake()
    {
        _prefabs = new Dictionary<string, GameObject>();
        foreach (var go in Prefabs)
        {
            _prefabs[go.name] = go;
        }
    }

    public GameObject GetPrefab(string name)
    {
        GameObject res = null;
        _prefabs.TryGetValue(name, out res);
        return res;
    }
}
