/*
 * Opens a friend-selection dialog for asking for or sending lives, asking for or sending
 * artifacts, or sending invites, and copies the mode and limits from the event data into the
 * dialog's fields. The dialog's raycast blocker is off while the window opens and hides. It turns
 * on only after the show animation ends, once the window has moved to the top of its siblings.
 */
using UnityEngine;

public class SelectFriendsUIController : BaseUIController
{
	[System.Serializable]
	public enum WindowMode
	{
		None,
		AskLife,
		SendLife,
		AskArtifact,
		SendArtifact,
        SendInvite
	};

	SelectFriendsScript _selectFriendsWindow;
	
	WindowMode _windowMode;

	RectTransform _rectTransform;

    void Awake()
    {
		base.Awake();
		_selectFriendsWindow = transform.FindChild("SelectFriendsDialog").gameObject.GetComponent<SelectFriendsScript>();
		// Gives the dialog a reference back to this controller.
		_selectFriendsWindow.m_Parent = this;

		_rectTransform = GetComponent<RectTransform>();

        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
	}

	public override bool OpenForm (EventData e)
    {
        TryRescale();
        gameObject.SetActive(true);

		if (e.Data.ContainsKey ("WindowMode"))
        {
			_windowMode = (WindowMode)e.Data["WindowMode"];
			_selectFriendsWindow.m_WindowMode = _windowMode;

			// Only SendArtifact lists all friends; every other mode, and a missing mode, sets this
			// to false.
			if (_windowMode == WindowMode.SendArtifact)
            {
				_selectFriendsWindow.m_ShowAllFriends = true;
			}
			else
            {
				_selectFriendsWindow.m_ShowAllFriends = false;
			}
		}
		else
        {
			_windowMode = WindowMode.None;
			_selectFriendsWindow.m_WindowMode = _windowMode;
			_selectFriendsWindow.m_ShowAllFriends = false;
			Debug.Log ("WindowMode=None");
		}

		// Missing keys fall back to defaults: Consts.FB_MAX_SELECTED_RECIPIENTS, no artifact type,
		// an empty preselected user and an empty no-friends message.
		_selectFriendsWindow.m_MaxSelectionCount = e.Data.ContainsKey ("MaxSelect") ? _selectFriendsWindow.m_MaxSelectionCount = (int)e.Data ["MaxSelect"] : _selectFriendsWindow.m_MaxSelectionCount = Consts.FB_MAX_SELECTED_RECIPIENTS;
		_selectFriendsWindow.m_ArtifactType = e.Data.ContainsKey ("ArtifactType") ? (GameData.ItemType)e.Data ["ArtifactType"] : GameData.ItemType.None;
		_selectFriendsWindow.PreselectedUser = e.Data.ContainsKey ("PreselectedUser") ? _selectFriendsWindow.PreselectedUser = (string)e.Data ["PreselectedUser"] : _selectFriendsWindow.PreselectedUser = string.Empty;
		_selectFriendsWindow.NoFriendsMessage = e.Data.ContainsKey ("NoFriendsMessage") ? (string)e.Data ["NoFriendsMessage"] : string.Empty;

		_selectFriendsWindow.m_RaycastBlocker.SetActive (false);

		return true;
	}

	public override void Show()
    {
		// The list is refilled before the dialog and the base show run, so each opening reflects
		// the current friend data.
		_selectFriendsWindow.Refill ();
		_selectFriendsWindow.show ();
		base.Show ();
	}

	protected override void OnShowed()
    {
		base.OnShowed ();
		_rectTransform.SetAsLastSibling ();
		_selectFriendsWindow.m_RaycastBlocker.SetActive (true);
	}

	protected override void OnHided()
    {
		base.OnHided ();
		_selectFriendsWindow.m_RaycastBlocker.SetActive (false);
	}
}
