/*
 * Drives the main menu screen. Start relabels and looks up child objects through ReInit, and if
 * the current user is still named "default" it opens the login-type form after one second. It then
 * chooses between the more-games button and the logo. Awake subscribes to user, rename and
 * Facebook login events, and OnDestroy removes them, so the welcome text and the Facebook logo
 * stay current. Several buttons do nothing while the user is "default"; the rest raise an
 * open-form event with a "form" id plus optional extra keys. UpdateFBLogo needs ReInit to have run
 * first, because _facebookLogo is only assigned there.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUIController : BaseUIController {

	/// <summary>
	/// Public, so it can be set in the Inspector, but ReInit overwrites it with the child named
	/// "UserButton".
	/// </summary>
	public GameObject UserButton;
	private GameObject _btnResetSettings;
	private GameObject _btnFacebookLogin;
	private GameObject _facebookLogo;
	/// <summary>
	/// Overwritten with Input.touchCount at the end of every Update.
	/// </summary>
	private int _prevTouchCount;

	protected override void Awake() {
		base.Awake();
		EventManager.OnUserChangedEvent += OnUserChanged;
		EventManager.OnMainLoginTypeWindowClosed += OnMainLoginTypeWindowClosed;
		EventManager.OnFacebookLoginEvent += OnFacebookLoginEvent;
		EventManager.OnRenamePlayerEvent += OnRenamePlayer;
		// Multi-touch stays on only while this menu exists; OnDestroy turns it off again.
		Input.multiTouchEnabled = true;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		EventManager.OnUserChangedEvent -= OnUserChanged;
		EventManager.OnMainLoginTypeWindowClosed -= OnMainLoginTypeWindowClosed;
		EventManager.OnFacebookLoginEvent -= OnFacebookLoginEvent;
		EventManager.OnRenamePlayerEvent -= OnRenamePlayer;
		Input.multiTouchEnabled = false;
	}

	/// <summary>
	/// A "FB" result does nothing here, and any other result opens the forced new-user form 0.5 s
	/// later.
	/// </summary>
	private void OnMainLoginTypeWindowClosed(EventData e) {
		string res = (string)e.Data["Result"];
		if (res == "FB") {
		}
		else {
			// Invoke finds the method by its name string, so renaming OpenNewUserWindow breaks
			// this call without a compile error.
			Invoke("OpenNewUserWindow", 0.5f);
		}
	}

	protected void OnUserChanged(EventData e) {
		Singleton<GameManager>.Instance.Settings.UpdateHorse();
		UpdateUserButton();
		UpdateFBLogo();
	}

	protected void OnRenamePlayer(EventData e) {
		UpdateUserButton();
	}

	/// <summary>
	/// For the "default" user the label keeps its previous text. Otherwise the name fills the
	/// localized "WelcomeUser" template: a template "Welcome, {0}" with the name "Rider" gives
	/// "Welcome, Rider".
	/// </summary>
	private void UpdateUserButton() {
		string userName = Singleton<GameManager>.Instance.Settings.User.Name;
		if (userName == "default") {
			return;
		}

		UserButton.transform.Find("Text").GetComponent<Text>().text = string.Format(Localer.GetText("WelcomeUser"), userName);
	}

	public void UserButtonOnClick() {
		if (Singleton<GameManager>.Instance.Settings.User.Name == "default") {
			return;
		}

		EventData userSelectionWindoweData = new EventData("OnOpenFormNeededEvent");
		userSelectionWindoweData.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(userSelectionWindoweData);
	}

	private void Start() {
		ReInit();
		// A session with no named user yet gets the login-type window one second after the menu
		// starts.
		if (Singleton<GameManager>.Instance.Settings.User.Name == "default") {
			Invoke("OpenLoginTypeWindow", 1.0f);
		}
		UpdateUserButton();
		Singleton<GameManager>.Instance.Settings.UpdateHorse();

		// The two outcomes exclude each other. With more games disabled, the button hides and the
		// logo appears only if ShowLogo is set. With more games enabled, the logo is always
		// hidden.
		if (!Singleton<GameManager>.Instance.GameData.ShowMoreGames) {
			transform.Find("ButtonMoreGames").gameObject.SetActive(false);
			if (!Singleton<GameManager>.Instance.GameData.ShowLogo) {
				transform.Find("MGLogo").gameObject.SetActive(false);
			} else {
				LoadLogo();
			}
		}
		else {
			transform.Find("MGLogo").gameObject.SetActive(false);
		}

		// Settings are saved on every visit to the main menu except the first of the session,
		// which only clears the flag. A failed save is just logged.
		if (!Singleton<GameManager>.Instance.MainMenuFirstStart) {
			Singleton<GameManager>.Instance.Settings.Save((success) => {
				if (!success) {
					Debug.LogError("Success=false");
				}
			});
		}
		else {
			Singleton<GameManager>.Instance.MainMenuFirstStart = false;
		}
	}

	private void LoadLogo() {
		// If no sprite exists at this Resources path, Load returns null and the image is left with
		// no sprite.
		Sprite icon = Resources.Load<Sprite>("art/Splash/logo");
		Image im = transform.Find("MGLogo").GetComponent<Image>();
		im.sprite = icon;
	}

	private void OpenLoginTypeWindow() {
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.CONNECTFACEBOOK_WINDOW;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}

	private void OpenNewUserWindow() {
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.NEW_USER_WINDOW;
		eData.Data["isforce"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}

	private void Update() {
		if (Singleton<GameManager>.Instance == null) {
			return;
		}

		if (Singleton<GameManager>.Instance.Settings == null) {
			return;
		}
		// Advances the horse meters by a fixed 1 each frame; the value is not scaled by frame
		// time.
		Singleton<GameManager>.Instance.Settings.UpdateHorseMeters(1f);

		_prevTouchCount = Input.touchCount;
	}

	public void ButtonFacebookOnClick() {
		Singleton<GameManager>.Instance.Facebook.Login();
	}

	public void ButtonPlayOnClick() {
		if (Singleton<GameManager>.Instance.Settings.User.Name == "default") {
			return;
		}

		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
	}

	public void ButtonOptionsOnClick() {
		if (Singleton<GameManager>.Instance.Settings.User.Name == "default") {
			return;
		}

		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
		// Tells the options form where it was opened from; the map bar passes "map" instead.
		eData.Data["scene"] = "mainmenu";
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}

	public void ButtonMoreGamesOnClick() {
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.MORE_GAMES;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}

	public void ButtonExitOnClick() {
		EventData eData = new EventData("OnOpenFormNeededEvent");
		// The exit button actually opens the help form at page 0, which matches the "Help" label
		// ReInit gives it.
		eData.Data["form"] = UIConsts.FORM_ID.HELP;
		eData.Data["caller"] = "options";
		eData.Data["page"] = 0;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);

	}

	public void ButtonResetSettingsOnClick() {
		Singleton<GameManager>.Instance.Facebook.ClearUserDataFB();
		Singleton<GameManager>.Instance.Settings.ResetSettings();

		// The new-user form opens after a 0.1 s delay, while the welcome text is refreshed
		// straight away.
		Invoke("OpenNewUserWindow", 0.1f);
		UpdateUserButton();
	}

	/// <summary>
	/// Show and Hide move the panel between two fixed anchored positions instead of toggling it
	/// active.
	/// </summary>
	public override void Show() {
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide() {
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
	}

	/// <summary>
	/// Every call hides the Facebook login and reset-settings buttons again, whatever their earlier
	/// state.
	/// </summary>
	public override void ReInit() {
		base.ReInit ();

		{
			GameObject buttonPlay = HelperFunctions.GetChildGameObject(gameObject, "ButtonPlay");
			buttonPlay.GetComponent<UIButton>().Label = Localer.GetText("play");
		}
		{
			GameObject buttonOptions = HelperFunctions.GetChildGameObject(gameObject, "ButtonOptions");
			buttonOptions.GetComponent<UIButton>().Label = Localer.GetText("options");
		}
		{
			GameObject buttonExit = HelperFunctions.GetChildGameObject(gameObject, "ButtonExit");
			buttonExit.GetComponent<UIButton>().Label = Localer.GetText("Help");
		}

		_btnResetSettings = HelperFunctions.GetChildGameObject(gameObject, "ButtonResetSettings");
		_btnFacebookLogin = HelperFunctions.GetChildGameObject(gameObject, "ButtonFacebook");
		_facebookLogo = HelperFunctions.GetChildGameObject(gameObject, "FacebookLogo");
		UserButton = transform.Find("UserButton").gameObject;

		// Has to come after the FacebookLogo lookup above, which is the only place _facebookLogo
		// gets set.
		UpdateFBLogo();

		_btnFacebookLogin.SetActive(false);
		_btnResetSettings.SetActive(false);
		_btnFacebookLogin.SetActive(false);
	}

	private void OnFacebookLoginEvent(EventData e) {
		UpdateFBLogo();
	}

	private void UpdateFBLogo() {
		bool isVisible = Singleton<GameManager>.Instance.Facebook.IsLoggedIn();
		_facebookLogo.SetActive(isVisible);
	}
}
