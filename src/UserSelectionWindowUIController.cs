/*
 * Lists the players of this device (one button a player, "User_0", "User_1", ... under
 * UsersList, each showing the name; the current one marked). Clicking a player makes it the
 * current one (OnUserChangedEvent, then the settings are saved) and closes the window;
 * ButtonRename asks the input window for the current player's new name; ButtonAdd opens the new
 * user window (which comes back here); ButtonClose just closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserSelectionWindowUIController : BaseUIController
{
	public static readonly Color CURRENT_USER_COLOR = new Color(1f, 0.85f, 0.3f);

	private Transform _list;
	private Text _title;
	private readonly List<GameObject> _items = new List<GameObject>();

	protected override void Awake()
	{
		base.Awake();
		ClickOutside = false;
		FindControls();
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	private void FindControls()
	{
		if (_list != null)
		{
			return;
		}
		Transform fon = transform.Find("UserSelectionWindowFon");
		_list = fon.Find("UsersList");
		_title = fon.Find("Text").GetComponent<Text>();
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		FindControls();
		Refill();
		ReInit();
		return true;
	}

	private void Refill()
	{
		foreach (GameObject item in _items)
		{
			Destroy(item);
		}
		_items.Clear();

		ZPlayerSettings settings = Singleton<GameManager>.Instance.Settings;
		int i = 0;
		foreach (KeyValuePair<string, UserData> user in settings.Users)
		{
			if (user.Key == "default")
			{
				continue;
			}
			_items.Add(CreateItem(i, user.Key, settings.User != null && settings.User.Name == user.Key));
			i++;
		}
	}

	/// <summary>
	/// A button with a text child showing the player's name.
	/// </summary>
	private GameObject CreateItem(int index, string userName, bool current)
	{
		GameObject item = new GameObject("User_" + index.ToString(), typeof(RectTransform));
		item.transform.SetParent(_list, false);
		item.transform.localPosition = new Vector3(0f, -50f * index, 0f);
		item.AddComponent<Image>();
		Button button = item.AddComponent<Button>();

		GameObject label = new GameObject("Text", typeof(RectTransform));
		label.transform.SetParent(item.transform, false);
		Text text = label.AddComponent<Text>();
		text.text = userName;
		if (current)
		{
			text.color = CURRENT_USER_COLOR;
		}

		string name = userName;
		button.onClick.AddListener(() => OnUserClick(name));
		return item;
	}

	private void OnUserClick(string userName)
	{
		MusicManager.playSound("button_click");
		Hide();

		ZPlayerSettings settings = Singleton<GameManager>.Instance.Settings;
		if (settings.User == null || settings.User.Name != userName)
		{
			settings.ChangeUser(userName);
			settings.SetCustomCursor();
		}
		Singleton<GameManager>.Instance.EventManager.CallOnUserChangedEvent(new EventData("OnUserChangedEvent"));
		settings.Save((success) =>
		{
			if (!success)
			{
				Debug.LogError("Success=false");
			}
		});
	}

	public override void ReInit()
	{
		base.ReInit();
		FindControls();
		_title.text = Localer.GetText("SelectUser");
		HelperFunctions.GetChildGameObject(gameObject, "ButtonRename").GetComponent<UIButton>().Label = Localer.GetText("Rename");
		HelperFunctions.GetChildGameObject(gameObject, "ButtonAdd").GetComponent<UIButton>().Label = Localer.GetText("AddUser");
	}

	public void ButtonRenameOnClick()
	{
		Hide();
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = UIConsts.FORM_ID.INPUT_WINDOW;
		e.Data["type"] = InputWindowUIController.TYPE_RENAME;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
	}

	public void ButtonAddOnClick()
	{
		Hide();
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = UIConsts.FORM_ID.NEW_USER_WINDOW;
		e.Data["isforce"] = false;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
	}

	public void ButtonCloseOnClick()
	{
		Hide();
	}
}
