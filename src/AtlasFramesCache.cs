/*
 * Sprites cut from texture atlases, by atlas path and frame name, made once and then served from a
 * cache. An atlas's frames are the sprites under Resources/ATLAS/; the ".png" the callers add to a
 * frame's name is not part of the sprite's name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AtlasFramesCache
{
	private Dictionary<string, Dictionary<string, Sprite>> _atlases;

	public AtlasFramesCache()
	{
		_atlases = new Dictionary<string, Dictionary<string, Sprite>>();
	}

	/// <summary>
	/// Makes the atlas's frame table ready before its first frame is asked for.
	/// </summary>
	public void PreloadAtlasFrames(string atlasName)
	{
		GetAtlas(atlasName);
	}

	/// <summary>
	/// The sprite of one frame of the atlas, the same object on every call.
	/// </summary>
	public Sprite CreateSpriteFromAtlas(string atlasName, string frameName)
	{
		Dictionary<string, Sprite> atlas = GetAtlas(atlasName);
		string key = FrameKey(frameName);

		Sprite sprite;
		if (!atlas.TryGetValue(key, out sprite) || sprite == null)
		{
			sprite = Resources.Load<Sprite>(atlasName + "/" + key);
			if (sprite != null)
			{
				sprite.name = key;
			}
			atlas[key] = sprite;
		}
		return sprite;
	}

	private Dictionary<string, Sprite> GetAtlas(string atlasName)
	{
		Dictionary<string, Sprite> atlas;
		if (!_atlases.TryGetValue(atlasName, out atlas))
		{
			atlas = new Dictionary<string, Sprite>();
			_atlases[atlasName] = atlas;
		}
		return atlas;
	}

	private static string FrameKey(string frameName)
	{
		if (frameName == null)
		{
			return string.Empty;
		}
		if (frameName.EndsWith(".png"))
		{
			return frameName.Substring(0, frameName.Length - 4);
		}
		return frameName;
	}
}
