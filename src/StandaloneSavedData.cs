/*
 * What the settings save holds: every user, the level facts gathered so far, the current user's
 * name, the position of the user selection list, and the versions that wrote it. Saved as JSON,
 * compressed, in PlayerPrefs.
 */
using System;

[Serializable]
public class StandaloneSavedData
{
	public ZPlayerSettings.DictUsers Users;
	public ZPlayerSettings.DictLevelsInfo LevelsInfo;
	public string CurrentUser;
	public float UserSelectionNormX;
	public float UserSelectionNormY;
	public int ApplicationVersion;
	public int StructureVersion;
	/// <summary>
	/// Ticks of the moment the save went online; 0 for a local-only save.
	/// </summary>
	public long SaveTimeStamp;

	public StandaloneSavedData()
	{
		Users = new ZPlayerSettings.DictUsers();
		LevelsInfo = new ZPlayerSettings.DictLevelsInfo();
		CurrentUser = string.Empty;
	}
}
