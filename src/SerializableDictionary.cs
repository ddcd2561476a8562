/*
 * A Dictionary that JsonUtility can save: before serialization its entries are copied into a key
 * list and a value list, and after deserialization the dictionary is rebuilt from those lists.
 * Saved types derive from it with fixed type arguments and the [Serializable] attribute.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	[SerializeField]
	private List<TKey> keys = new List<TKey>();

	[SerializeField]
	private List<TValue> values = new List<TValue>();

	public void OnBeforeSerialize()
	{
		keys.Clear();
		values.Clear();
		foreach (KeyValuePair<TKey, TValue> pair in this)
		{
			keys.Add(pair.Key);
			values.Add(pair.Value);
		}
	}

	public void OnAfterDeserialize()
	{
		Clear();

		if (keys == null || values == null)
		{
			keys = new List<TKey>();
			values = new List<TValue>();
			return;
		}

		if (keys.Count != values.Count)
		{
			Debug.LogError(string.Format("SerializableDictionary: {0} keys and {1} values; the extra ones are dropped.", keys.Count, values.Count));
		}

		int count = Math.Min(keys.Count, values.Count);
		for (int i = 0; i < count; i++)
		{
			this[keys[i]] = values[i];
		}
	}
}
