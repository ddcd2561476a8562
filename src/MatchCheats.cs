/*
 * Debug cheats on the match-3 board. Cheats are on in the editor; elsewhere typing "cheats" during
 * a level turns them on or off, and a banner (CheatsEnabledController) says which. While a level
 * runs, the letters typed are collected and a known code, once the typed text ends with it, acts;
 * with cheats on: "win" finishes the level as won, "match" makes a match, "shuffle" reshuffles the
 * chips, "moves" adds ten moves, "chest" opens a treasure chest, "vein" depletes a resource vein.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchCheats
{
	/// <summary>
	/// Shows the level-select buttons and the statistic window's debug data, and lets codes work.
	/// </summary>
	public static bool IsCheatEnabled = false;

	/// <summary>
	/// Letters typed during the level so far; cleared when a level starts and after a code matches.
	/// </summary>
	public static string InputCheatcode = string.Empty;

	private const int MAX_INPUT_LENGTH = 16;

	private static List<KeyCode> _letterKeys;

	/// <summary>
	/// Turns cheats on or off; the only code that works while they are off.
	/// </summary>
	private const string TOGGLE_CODE = "cheats";

	/// <summary>
	/// The banner saying whether cheats are on, shown over the board's UI when they are toggled.
	/// </summary>
	private const string BANNER_PREFAB = "Prefabs/UI/CheatsEnabled";

	private static readonly string[] Codes = { "win", "match", "shuffle", "moves", "chest", "vein" };

	/// <summary>
	/// Called every frame of a running level: collects the letters typed this frame and applies a
	/// code once the typed text ends with it.
	/// </summary>
	public static void CheckMatchCheats(MatchBoard board)
	{
		if (board == null)
		{
			return;
		}

		bool typed = false;
		foreach (KeyCode key in LetterKeys())
		{
			if (Input.GetKeyDown(key))
			{
				InputCheatcode += key.ToString().ToLowerInvariant();
				typed = true;
			}
		}
		if (!typed)
		{
			return;
		}

		if (InputCheatcode.Length > MAX_INPUT_LENGTH)
		{
			InputCheatcode = InputCheatcode.Substring(InputCheatcode.Length - MAX_INPUT_LENGTH);
		}

		if (InputCheatcode.EndsWith(TOGGLE_CODE))
		{
			InputCheatcode = string.Empty;
			IsCheatEnabled = !IsCheatEnabled;
			Debug.Log("CHEATS: " + (IsCheatEnabled ? "on" : "off"));
			ShowBanner();
			return;
		}
		if (!IsCheatEnabled)
		{
			return;
		}

		foreach (string code in Codes)
		{
			if (InputCheatcode.EndsWith(code))
			{
				InputCheatcode = string.Empty;
				Apply(board, code);
				return;
			}
		}
	}

	/// <summary>
	/// The letter keys (KeyCode.A to KeyCode.Z), found once by their one-letter names.
	/// </summary>
	private static List<KeyCode> LetterKeys()
	{
		if (_letterKeys == null)
		{
			_letterKeys = new List<KeyCode>();
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
			{
				string name = key.ToString();
				if (name.Length == 1 && name[0] >= 'A' && name[0] <= 'Z' && !_letterKeys.Contains(key))
				{
					_letterKeys.Add(key);
				}
			}
		}
		return _letterKeys;
	}

	/// <summary>
	/// Puts the banner over the UI; it says the state, grows and destroys itself.
	/// </summary>
	private static void ShowBanner()
	{
		GameObject canvas = GameObject.Find("UICanvas");
		GameObject banner = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(BANNER_PREFAB));
		banner.name = "CheatsEnabled";
		if (canvas != null)
		{
			banner.transform.SetParent(canvas.transform, false);
		}
		banner.transform.SetAsLastSibling();
		if (banner.GetComponent<CheatsEnabledController>() == null)
		{
			banner.AddComponent<CheatsEnabledController>();
		}
	}

	private static void Apply(MatchBoard board, string code)
	{
		Debug.Log("CHEAT: " + code);
		switch (code)
		{
			case "win":
				board.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
				break;
			case "match":
				board.MatchOnCheat();
				break;
			case "shuffle":
				board.Reshuffle();
				break;
			case "moves":
				board.MatchBoardData.MoveCount += 10;
				GameManager.Instance.EventManager.CallOnChangeMovesEvent(new EventData("OnChangeMovesEvent"));
				break;
			case "chest":
				board.SetBoardValue(BoardValueType.BVT_UnlockTreasureChestByCheat);
				break;
			case "vein":
				board.SetBoardValue(BoardValueType.BVT_DepleteVeinByCheat);
				break;
		}
	}
}
