/*
 * Greys a button's label out while the button is unavailable: Deactivate dims the text colours
 * under the button, Activate restores the colours they had.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserNameButtonColorizer : MonoBehaviour
{
	public Color InactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private readonly Dictionary<Text, Color> _colors = new Dictionary<Text, Color>();
	private bool _active = true;

	public void Activate()
	{
		if (_active)
		{
			return;
		}
		_active = true;
		foreach (KeyValuePair<Text, Color> pair in _colors)
		{
			if (pair.Key != null)
			{
				pair.Key.color = pair.Value;
			}
		}
		_colors.Clear();
	}

	public void Deactivate()
	{
		if (!_active)
		{
			return;
		}
		_active = false;
		_colors.Clear();
		foreach (Text t in GetComponentsInChildren<Text>(true))
		{
			_colors[t] = t.color;
			t.color = InactiveColor;
		}
	}
}
