/*
 * Localised texts by key. The texts live in one XML file under Resources
 * (Localization/texts: <texts><text key="...">...</text></texts>), read once on first use; a key
 * with no text comes back as the key itself.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class Localer
{
	public const string TEXTS_PATH = "Localization/texts";

	private static Dictionary<string, string> _texts;

	public static string GetText(string key)
	{
		if (key == null)
		{
			return string.Empty;
		}

		if (_texts == null)
		{
			Load();
		}

		string text;
		if (_texts.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	private static void Load()
	{
		_texts = new Dictionary<string, string>();

		TextAsset asset = Resources.Load<TextAsset>(TEXTS_PATH);
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			Debug.LogWarning("Localer: no texts at Resources/" + TEXTS_PATH);
			return;
		}

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			XmlElement element = node as XmlElement;
			if (element == null || element.Name != "text")
			{
				continue;
			}
			string key = element.GetAttribute("key");
			if (!string.IsNullOrEmpty(key))
			{
				_texts[key] = element.InnerText;
			}
		}
	}
}
