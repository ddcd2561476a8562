/*
 * Lets the player choose Facebook login or guest play and reports the choice. A Facebook click
 * asks for an information dialog when the device has no network; otherwise it starts the login,
 * and the outcome comes back through OnFacebookLoginClosed. A guest click and a login that did not
 * fail both end in HideWithResult. HideWithResult raises MainLoginTypeWindowClosed with "Guest" or
 * "FB" and then hides the window.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Контроллер главного окна логина.
/// </summary>
public class ConnectFacebookWindowUIController : BaseUIController
{
	/// <summary>
	/// При создании объекта.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Paired with the removal in OnDestroy, so a destroyed window stops getting login results.
		EventManager.OnFacebookLoginClosed += OnFacebookLoginClosed;

		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// При уничтожении объекта.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		EventManager.OnFacebookLoginClosed -= OnFacebookLoginClosed;
	}

	private GameObject GetErrorText()
	{
		return gameObject.transform.FindChild("ConnectFacebookWindow").FindChild("ErrorText").gameObject;
	}

	/// <summary>
	/// Обработчик события закытия окна логина в Facebook.
	/// </summary>
	/// <param name="e">Данные события.</param>
	private void OnFacebookLoginClosed(EventData e)
	{
		// Only the exact string "Fail" counts as failure and shows the error text; any other
		// result closes the window as a Facebook login.
		if ((string)e.Data["Result"] == "Fail")
		{
			GetErrorText().SetActive(true);
		}
		else
		{
			GetErrorText().SetActive(false);
			HideWithResult("FB");
		}
	}

	/// <summary>
	/// Процесс при открытии формы.
	/// </summary>
	public override bool OpenForm(EventData e)
	{
		gameObject.SetActive(true);
		return true;
	}

	/// <summary>
	/// Отображает окно открытия аккаунта в Facebook.
	/// </summary>
	public override void Show()
	{
		base.Show();
	}


	/// <summary>
	/// Обработчик кнопки нажатия открыть Facebook аккаунт.
	/// </summary>
	public void PlayFacebookOnClick()
	{
		// With no network the login is never started, and the window stays open behind the dialog.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			EventData eventData = new EventData("OnOpenFormNeededEvent");
			eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			eventData.Data["type"] = "information_dialog";
			eventData.Data["parameter"] = Localer.GetText("FB_NoConnection");
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
		}
		else
		{
			Singleton<GameManager>.Instance.Facebook.Login();
		}
	}

	/// <summary>
	/// Обработчик кнопки нажатия играть без аккаунта.
	/// </summary>
	public void PlayGuestOnClick()
	{
		HideWithResult("Guest");
	}

	private void HideWithResult(string result)
	{
		// Raised before Hide, so listeners learn the login type ("FB" or "Guest") as the window
		// closes.
		EventData eventData = new EventData("MainLoginTypeWindowClosed");
		eventData.Data["Result"] = result;
		Singleton<GameManager>.Instance.EventManager.CallOnMainLoginTypeWindowClosed(eventData);

		Hide();
	}
}
