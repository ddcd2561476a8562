/*
 * The small confirmation window. OpenForm reads "type" (which question: its Localer text, with
 * "parameter" put in for {0}), "parameter", and the caller's optional "callbackYes"/"callbackNo"
 * (UnityAction), "callback" (a Transform told OnDialogClosed when the window closes) and "shadow"
 * (an object removed on close). An information dialog has only OK; the others Yes and No. Yes
 * hides the window and then does what the question asks (restart or leave the level, abandon the
 * saved level and play, log out) and runs callbackYes; No (or close) hides it and runs callbackNo.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfirmWindowUIController : BaseUIController
{
	public const string INFORMATION_DIALOG = "information_dialog";

	private string _type = string.Empty;
	private string _parameter = string.Empty;
	private UnityAction _callbackYes;
	private UnityAction _callbackNo;
	private Transform _callback;
	private GameObject _shadow;

	private GameObject _buttonYes;
	private GameObject _buttonNo;
	private GameObject _buttonOk;
	private Text _text;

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
		if (_text != null)
		{
			return;
		}
		_buttonYes = HelperFunctions.GetChildGameObject(gameObject, "ButtonYes");
		_buttonNo = HelperFunctions.GetChildGameObject(gameObject, "ButtonNo");
		_buttonOk = HelperFunctions.GetChildGameObject(gameObject, "ButtonOk");
		GameObject fon = HelperFunctions.GetChildGameObject(gameObject, "ConfirmWindowFon");
		GameObject text = fon != null ? HelperFunctions.GetChildGameObject(fon, "Text") : null;
		_text = text != null ? text.GetComponent<Text>() : null;
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		FindControls();

		_type = e.Data.ContainsKey("type") ? (string)e.Data["type"] : INFORMATION_DIALOG;
		_parameter = e.Data.ContainsKey("parameter") && e.Data["parameter"] != null ? e.Data["parameter"].ToString() : string.Empty;
		_callbackYes = e.Data.ContainsKey("callbackYes") ? (UnityAction)e.Data["callbackYes"] : null;
		_callbackNo = e.Data.ContainsKey("callbackNo") ? (UnityAction)e.Data["callbackNo"] : null;
		_callback = e.Data.ContainsKey("callback") ? (Transform)e.Data["callback"] : null;
		_shadow = e.Data.ContainsKey("shadow") ? (GameObject)e.Data["shadow"] : null;

		ReInit();
		return true;
	}

	/// <summary>
	/// The question's text: an information dialog shows its parameter; the others their type's
	/// text with the parameter in place of {0}.
	/// </summary>
	private string MessageText()
	{
		if (_type == INFORMATION_DIALOG || _type == "confirmation_dialog")
		{
			return _parameter;
		}
		string text = Localer.GetText(_type);
		return text.Replace("{0}", _parameter);
	}

	public override void ReInit()
	{
		base.ReInit();
		FindControls();

		bool info = _type == INFORMATION_DIALOG || _type == "final_200" || _type == "final_not_200";
		if (_buttonYes != null)
		{
			_buttonYes.SetActive(!info);
			_buttonYes.GetComponent<UIButton>().Label = Localer.GetText("yes");
		}
		if (_buttonNo != null)
		{
			_buttonNo.SetActive(!info);
			_buttonNo.GetComponent<UIButton>().Label = Localer.GetText("no");
		}
		if (_buttonOk != null)
		{
			_buttonOk.SetActive(info);
			_buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ok");
		}
		if (_text != null)
		{
			_text.text = MessageText();
		}
	}

	public void ButtonYesOnClick()
	{
		Hide();
		DoYes();
		if (_callbackYes != null)
		{
			_callbackYes();
		}
		Closed();
	}

	public void ButtonOkOnClick()
	{
		ButtonYesOnClick();
	}

	public void ButtonNoOnClick()
	{
		Hide();
		if (_callbackNo != null)
		{
			_callbackNo();
		}
		Closed();
	}

	public void ButtonCloseOnClick()
	{
		ButtonNoOnClick();
	}

	/// <summary>
	/// What a Yes to the question does.
	/// </summary>
	private void DoYes()
	{
		GameManager gm = Singleton<GameManager>.Instance;
		switch (_type)
		{
			case "confirm_restart":
				gm.EventManager.CallOnQuickRestartLevelPressed(new EventData("OnQuickRestartLevelPressed"));
				break;
			case "confirm_quit":
				gm.EventManager.CallOnNeedSaveLevelEvent(new EventData("OnNeedSaveLevelEvent"));
				gm.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
				break;
			case "confirm_facebook_logout":
				gm.Facebook.ClearUserDataFB();
				gm.EventManager.CallOnFacebookLoginEvent(new EventData("OnFacebookLoginEvent"));
				break;
			case "confirm_abandon":
				gm.Settings.User.ClearSavedLevel();
				PlayFrom(AbandonWindow());
				break;
			case "confirm_adforpowerup":
				PlayFrom(UIConsts.FORM_ID.PLAY_WINDOW);
				break;
		}
	}

	private UIConsts.FORM_ID AbandonWindow()
	{
		if (_parameter == "cave")
		{
			return UIConsts.FORM_ID.SPECIAL_PLAY_WINDOW;
		}
		if (_parameter == "challenge")
		{
			return UIConsts.FORM_ID.CHALLENGE_PLAY_WINDOW;
		}
		return UIConsts.FORM_ID.PLAY_WINDOW;
	}

	/// <summary>
	/// The play window that asked gets a "play" request: it spends a life and plays its level.
	/// </summary>
	private static void PlayFrom(UIConsts.FORM_ID window)
	{
		EventData play = new EventData("OnOpenFormNeededEvent");
		play.Data["form"] = window;
		play.Data["play"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(play);
	}

	private void Closed()
	{
		if (_shadow != null)
		{
			Destroy(_shadow);
			_shadow = null;
		}
		if (_callback != null)
		{
			_callback.SendMessage("OnDialogClosed", SendMessageOptions.DontRequireReceiver);
			_callback = null;
		}
	}
}
