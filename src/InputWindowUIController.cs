/*
 * Asks for a name. OpenForm reads "type": "horses" names the player's new horse (after the horse
 * selection), "rename" renames the current player. The name is typed into the InputField; OK (or
 * ending the edit with a usable name) stores it: the horse gets its name and is added
 * (OnHorseAddedEvent), or the player is renamed; then the settings are saved. A name must not be
 * empty, and a player's new name must not be taken by another player.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputWindowUIController : BaseUIController
{
	public const string TYPE_HORSES = "horses";
	public const string TYPE_RENAME = "rename";

	private string _type = TYPE_HORSES;
	private InputField _input;
	private Text _title;
	private Text _placeholder;
	private GameObject _buttonOk;
	private GameObject _buttonCancel;
	private bool _accepted = false;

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
		if (_input != null)
		{
			return;
		}
		Transform fon = transform.Find("InputWindowFon");
		_input = fon.Find("InputField").GetComponent<InputField>();
		_title = fon.Find("Text").GetComponent<Text>();
		Transform placeholder = _input.transform.Find("Placeholder");
		_placeholder = placeholder != null ? placeholder.GetComponent<Text>() : null;
		_buttonOk = transform.Find("ButtonOk").gameObject;
		_buttonCancel = transform.Find("ButtonCancel").gameObject;

		InputField.SubmitEvent submit = new InputField.SubmitEvent();
		submit.AddListener(OnEndEdit);
		_input.onEndEdit = submit;
		InputField.OnChangeEvent change = new InputField.OnChangeEvent();
		change.AddListener(OnValueChanged);
		_input.onValueChanged = change;
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		FindControls();
		_type = e.Data.ContainsKey("type") ? (string)e.Data["type"] : TYPE_HORSES;
		_accepted = false;

		UserData user = Singleton<GameManager>.Instance.Settings.User;
		if (_type == TYPE_RENAME)
		{
			_input.characterLimit = MapConsts.USER_NAME_MAX_LENGTH;
			_input.text = user.Name;
		}
		else
		{
			_input.characterLimit = MapConsts.HORSE_NAME_MAX_LENGTH;
			_input.text = string.Empty;
		}
		// A cancel would leave a new horse without a name.
		_buttonCancel.SetActive(_type == TYPE_RENAME);
		ReInit();
		OnValueChanged(_input.text);
		return true;
	}

	public override void ReInit()
	{
		base.ReInit();
		FindControls();
		_title.text = Localer.GetText(_type == TYPE_RENAME ? "RenameUser" : "HorseName");
		if (_placeholder != null)
		{
			_placeholder.text = Localer.GetText(_type == TYPE_RENAME ? "NewUserPlaceholder" : "HorseNamePlaceholder");
		}
		_buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ok");
		_buttonCancel.GetComponent<UIButton>().Label = Localer.GetText("cancel");
	}

	private bool IsAvailableName(string value)
	{
		if (value == null || value.Trim() == string.Empty || value == "default")
		{
			return false;
		}
		if (_type == TYPE_RENAME)
		{
			ZPlayerSettings settings = Singleton<GameManager>.Instance.Settings;
			if (value != settings.User.Name && settings.Users.ContainsKey(value))
			{
				return false;
			}
		}
		return true;
	}

	private void OnValueChanged(string value)
	{
		UIButton ok = _buttonOk.GetComponent<UIButton>();
		if (IsAvailableName(value))
		{
			ok.Enable();
		}
		else
		{
			ok.Disable();
		}
	}

	private void OnEndEdit(string value)
	{
		if (gameObject.activeSelf && !_isHiding && IsAvailableName(value))
		{
			Accept(value);
		}
	}

	public void ButtonOkOnClick()
	{
		if (IsAvailableName(_input.text))
		{
			Accept(_input.text);
		}
	}

	public void ButtonCancelOnClick()
	{
		Hide();
	}

	private void Accept(string value)
	{
		if (_accepted)
		{
			return;
		}
		_accepted = true;
		value = value.Trim();
		Hide();

		ZPlayerSettings settings = Singleton<GameManager>.Instance.Settings;
		if (_type == TYPE_RENAME)
		{
			settings.RenameUser(value);
		}
		else
		{
			settings.User.HorseName = value;
			settings.AddHorse(settings.User.HorseType);
			Singleton<GameManager>.Instance.EventManager.CallOnHorseAddedEvent(new EventData("OnHorseAddedEvent"));
		}

		settings.Save((success) =>
		{
			if (!success)
			{
				Debug.LogError("Success=false");
			}
		});
	}

	private void Update()
	{
		if (GameFlow.CurrentActiveWindowId == UIConsts.FORM_ID.INPUT_WINDOW && Input.GetKeyDown(KeyCode.Return))
		{
			ButtonOkOnClick();
		}
	}
}
