/*
 * Dialog for creating a named user with an avatar. OpenForm reads "isforce" to choose which OK
 * button is shown, and the forced mode also hides Cancel. Every text change checks the name and
 * enables the visible OK button only for a new, non-empty name other than "default". OK adds the
 * user, switches to it, sets its avatar, removes "default" and saves. After a successful save it
 * raises user-changed and, unless forced, reopens user selection. Awake must run before OpenForm,
 * because Refill uses the references Awake finds.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewUserWindowUIController : BaseUIController
{
	private GameObject _button_ok;
	private GameObject _button_ok_force;
	private GameObject _button_cancel;
	private AvatarPicker _avatarPicker;
	private GameObject _inputButton;
	/// <summary>
	/// Set from "isforce" on each OpenForm; it decides which OK button validation drives and
	/// whether the flow returns to user selection.
	/// </summary>
	private bool _isForce;
	private Transform _notAvailableText;
	private Text _Placeholder;

	public override bool OpenForm(EventData e)
	{
		_isForce = (bool)e.Data["isforce"];
		gameObject.SetActive(true);

		Refill();
		// This focuses the input field; the next line shows the input button again, which
		// InputButtonOnClick had just hidden.
		InputButtonOnClick();
		_inputButton.SetActive(true);
		return true;
	}

	/// <summary>
	/// This points to the same InputField as _input, found again under the same path in Refill.
	/// </summary>
	private InputField AInputField { get; set; }

	private InputField _input { get; set; }
	
	/// <summary>
	/// Lets FixCarret shift the caret only once.
	/// </summary>
	private bool _caretFixed { get; set; }

	private void Disable()
	{
	}

	private void Enable()
	{
    }

	private void Refill()
	{
		Transform thisT = transform.Find("NewUserWindowFon");

		AInputField = thisT.Find("InputField").GetComponent<InputField>();

        if (_inputButton == null)
        {
            _inputButton = thisT.transform.Find("InputButton").gameObject;
        }

        // Both OK buttons are hidden first, then the one for this mode is shown disabled until a
        // valid name is typed.
        _button_ok.SetActive(false);
        _button_ok_force.SetActive(false);
		if (_isForce)
		{
			_button_cancel.SetActive(false);
			_button_ok_force.SetActive(true);
			_button_ok_force.GetComponent<UIButton>().Disable();
		}
		else
		{
            _button_cancel.SetActive(true);
            _button_ok.SetActive(true);
			_button_ok.GetComponent<UIButton>().Disable();
		}

		_Placeholder.text = Localer.GetText("NewUserPlaceholder");

		AInputField.text = string.Empty;
		AInputField.characterLimit = MapConsts.USER_NAME_MAX_LENGTH;

		_notAvailableText.GetComponent<Text>().text = Localer.GetText("NotAvailableUserName");
		
		_avatarPicker.ResetPicker();
	}

	void Awake()
	{
		_button_ok = transform.Find("NewUserButtonOk").gameObject;
		_button_ok_force = transform.Find("NewUserButtonOkForce").gameObject;
		_button_cancel = transform.Find("NewUserButtonCancel").gameObject;
		_notAvailableText = transform.Find("NewUserWindowFon").Find("NotAvailableText");
		_notAvailableText.gameObject.SetActive(false);
		_avatarPicker = transform.Find("AvatarPicker").GetComponent<AvatarPicker>();

		_input = transform.Find("NewUserWindowFon").Find("InputField").GetComponent<InputField>();
		InputField.SubmitEvent submit = new InputField.SubmitEvent();
		submit.AddListener(InputWindowOnEndEdit);
		_input.onEndEdit = submit;
		InputField.OnChangeEvent change = new InputField.OnChangeEvent();
		change.AddListener(InputWindowOnValueChanged);
		_input.onValueChanged = change;

		_Placeholder = _input.transform.Find("Placeholder").GetComponent<Text>();

		_caretFixed = false;

		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	void Start () 
	{ 

	}

	private void UpdatePlayerText(string playerName)
	{
		if (AInputField != null)
		{
			AInputField.text = playerName;
		}
	}

	/// <summary>
	/// Moves the caret child that InputField creates up 13 units, at most once per instance.
	/// </summary>
	private void FixCarret()
	{
		if (_caretFixed)
		{
			return;
		}

		Transform caret = _input.transform.Find("InputField Input Caret");
		Vector3 pos = caret.localPosition;
		pos.y += 13;
		caret.localPosition = pos;

		_caretFixed = true;
	}

	#region input field events
	private void InputWindowOnEndEdit(string value)
	{

	}

	/// <summary>
	/// Updates whichever OK button belongs to the current mode.
	/// </summary>
	private void InputWindowOnValueChanged(string value)
	{
		if (IsAvailableName(value))
		{
			if (_isForce)
			{
				_button_ok_force.GetComponent<UIButton>().Enable();
			}
			else
			{
				_button_ok.GetComponent<UIButton>().Enable();
			}
		}
		else
		{
			if (_isForce)
			{
				_button_ok_force.GetComponent<UIButton>().Disable();
			}
			else
			{
				_button_ok.GetComponent<UIButton>().Disable();
			}
		}
	}

	#endregion input field events

	/// <summary>
	/// Also shows or hides the "not available" text as a side effect. Empty and "default" are
	/// rejected without showing it. The match against existing keys is exact, so with "Ann" taken,
	/// "Ann" fails but "ann" passes.
	/// </summary>
	private bool IsAvailableName(string name)
	{
		_notAvailableText.gameObject.SetActive(false);

		if (name == string.Empty || name == "default")
		{
			return false;
		}

		foreach (var user in Singleton<GameManager>.Instance.Settings.Users )
		{
			if (user.Key == name)
			{
				_notAvailableText.gameObject.SetActive(true);
				return false;
			}
		}
		return true;
	}

	#region button events

	/// <summary>
	/// Order matters: ChangeUser must come before setting AvatarId, so the avatar lands on the new
	/// user, and "default" is removed before saving.
	/// </summary>
	private void NewUserButtonOkOnClick()
	{
		Hide();

		string userName = AInputField.text;
		Singleton<GameManager>.Instance.Settings.AddUser(userName);
		Singleton<GameManager>. Instance.Settings.ChangeUser(userName);
		Singleton<GameManager> .Instance.Settings.SetCustomCursor();

		Singleton<GameManager>.Instance.Settings.User.AvatarId = _avatarPicker.AvatarId;

		Singleton<GameManager>.Instance.Settings.RemoveUser("default");
		Singleton<GameManager>.Instance.Settings.Save((success) =>
		{
			if (success)
			{
				EventData dataRefill = new EventData("OnUserChangedEvent");
                Singleton<GameManager>.Instance.EventManager.CallOnUserChangedEvent(dataRefill);

				if (!_isForce)
				{
					EventData e = new EventData("OnOpenFormNeededEvent");
                    e.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
                    Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
				}
			}
			else
			{
				UnityEngine.Debug.LogError("Success=false");
			}
		}, true);
	}

	private void NewUserButtonOkForceOnClick()
	{
		NewUserButtonOkOnClick();
	}

	private void NewUserButtonCancelOnClick()
	{
		Hide();

		if (!_isForce)
		{
			EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
		}
	}

	#endregion button events

	#region BaseUIController

	public override void ReInit()
	{
		base.ReInit();

	}

	private void Update()
	{
		if (GameFlow.CurrentActiveWindowId != UIConsts.FORM_ID.NEW_USER_WINDOW)
			return;
		// The placeholder is toggled by hand every frame, and only while this is the active
		// window.
		if (AInputField.text == string.Empty)
		{
			_Placeholder.enabled = true;
		}
		else
		{
			_Placeholder.enabled = false;
		}

		// Return clicks the visible OK button for this mode, but only if that button reports
		// itself active.
		if (Input.GetKeyDown(KeyCode.Return))
		{
			if (_button_ok.activeSelf && _button_ok.GetComponent<UIButton>().IsActive())
			{
				_button_ok.SendMessage("OnClick");
			}
			else if (_button_ok_force.activeSelf && _button_ok_force.GetComponent<UIButton>().IsActive())
			{
				_button_ok_force.SendMessage("OnClick");
			}
		}
	}

    private void InputButtonOnClick()
    {
        _inputButton.SetActive(false);

        AInputField.enabled = true;
        AInputField.Select();
    }
	#endregion BaseUIController
}
