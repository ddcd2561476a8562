/*
 * Runs the options window: music, sound and voice sliders, auto-dialog and tutorial toggles, and
 * buttons for credits, help, restart, quit, social login and the remove-ads purchase. Awake finds
 * the child controls, wires the listeners and optionally sets up the store button, then calls
 * ReInit for labels and Refill for values. OpenForm records the calling scene and calls Refill
 * again so the visible buttons match that scene. Most buttons hide the window and request another
 * form through the event manager, while slider and toggle changes go straight to the settings
 * object and a successful purchase grants gold and turns ads off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;


public class OptionsWindowUIController : BaseUIController 
{
	public OptionsWindowUIController ()
	{

	}

	public GameObject ButtonQuit
	{
		get;
		set;
	}

	public GameObject ButtonCredits
	{
		get;
		set;
	}		
	
	public GameObject ButtonHelp
	{
		get;
		set;
	}	
	
	public GameObject ButtonRestart
	{
		get;
		set;
	}		

	public GameObject ButtonFacebook
	{
		get;
		set;
	}	

	public GameObject ButtonRemoveAdds
	{
		get;
		set;
	}

	public Scrollbar ScrollbarMusic
	{
		get;
		set;
	}


	public Scrollbar ScrollbarSound
	{
		get;
		set;
	}

	public Scrollbar ScrollbarVoice
	{
		get;
		set;
	}

	public Toggle CheckboxAutoDialogs
	{
		get;
		set;
	}

	public Toggle CheckboxTutorials
	{
		get;
		set;
	}


	public Text ScrollbarMusicText
	{
		get;
		set;
	}

	public Text ScrollbarSoundText
	{
		get;
		set;
	}
	
	public Text ScrollbarVoiceText
	{
		get;
		set;
	}

	public Text VersionInfoText
	{
		get;
		set;
	}


	/// <summary>
	/// This holds the scene name passed to OpenForm. It is null until then, which Refill treats
	/// like any scene other than "match3".
	/// </summary>
	private string _currentScene;	
	private float _refreshTimer;

	private void Awake()
	{
		ClickOutside = false;

		//init controls
		ButtonQuit = HelperFunctions.GetChildGameObject(gameObject, "ButtonQuit");			
		ButtonCredits = HelperFunctions.GetChildGameObject(gameObject, "ButtonCredits");		
		ButtonHelp = HelperFunctions.GetChildGameObject(gameObject, "ButtonHelp");		
		ButtonRestart = HelperFunctions.GetChildGameObject(gameObject, "ButtonRestart");			
		ButtonFacebook = HelperFunctions.GetChildGameObject(gameObject, "ButtonFacebook");				
		ButtonRemoveAdds = HelperFunctions.GetChildGameObject(gameObject, "ButtonRemoveAdds");				



		// The store component is added only while ads are shown, and ReInit later sets the
		// button's visibility from the same flag.
		if (Singleton<GameManager>.Instance.Settings.User.ShowAds == true) 
        {
            // The button is deactivated while the store component is added and configured. Unity
            // defers Awake and OnEnable for a component on an inactive object, so the component
            // only starts up after its product id and consume flag are set.
            ButtonRemoveAdds.SetActive(false);


            IAPButton removeAdds = ButtonRemoveAdds.AddComponent<IAPButton>();

            removeAdds.productId = "com.melletix.removeads";
            removeAdds.consumePurchase = false; // remove ads are always not consumable

            // hook on unity callbacks
            removeAdds.onPurchaseComplete = new IAPButton.OnPurchaseCompletedEvent();
            removeAdds.onPurchaseComplete.RemoveAllListeners();
            removeAdds.onPurchaseComplete.AddListener (this.OnPurchaseSuccess);

            removeAdds.onPurchaseFailed = new IAPButton.OnPurchaseFailedEvent();
            removeAdds.onPurchaseFailed.RemoveAllListeners();
            removeAdds.onPurchaseFailed.AddListener (this.OnPruchaseFailed);

            ButtonRemoveAdds.SetActive(true);
		}

		ScrollbarMusicText = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_MusicText").GetComponent<Text>();
		ScrollbarSoundText = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_SoundText").GetComponent<Text>();
		ScrollbarVoiceText = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_VoiceText").GetComponent<Text>();


		ScrollbarMusic = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Music").GetComponent<Scrollbar>();
		// Listeners are attached once here, and Refill later assigns values through the same
		// properties, which also invokes them.
		ScrollbarMusic.onValueChanged.AddListener(OnMusicValueChanged);

		ScrollbarSound = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Sound").GetComponent<Scrollbar>();
		ScrollbarSound.onValueChanged.AddListener(OnSoundValueChanged);

		ScrollbarVoice = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Voice").GetComponent<Scrollbar>();
		ScrollbarVoice.onValueChanged.AddListener(OnVoiceValueChanged);


		CheckboxAutoDialogs	= HelperFunctions.GetChildGameObject(gameObject, "CheckBox_AutoDialogs").GetComponent<Toggle>();
		CheckboxAutoDialogs.onValueChanged.AddListener(OnAutoDialogsValueChanged);

		CheckboxTutorials = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_Tutorials").GetComponent<Toggle>();
		CheckboxTutorials.onValueChanged.AddListener(OnTutorialsValueChanged);

        VersionInfoText 			= HelperFunctions.GetChildGameObject(gameObject, "VersionInfoText").GetComponent<Text>();
		VersionInfoText.text			= Application.version;

		// The hover popups for the toggle labels need CheckboxAutoDialogs and CheckboxTutorials,
		// so this runs only after both are found.
		AddPopupsTriggers();		

		ReInit();
		
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}


		// This Refill runs before any OpenForm, when no scene is known yet, so it shows the layout
		// for scenes other than match3.
		Refill();
	}

	void OnEnable()
	{
		// The handler is subscribed only while the window is enabled, and OnDisable removes it, so
		// a hidden window does not relabel the button.
		EventManager.OnFacebookLoginEvent += RefreshButtonFacebook;

		// Each time the window is enabled, ads are turned off in settings if the store reports
		// that ads were removed.
		if (Singleton<GameManager>.Instance.Settings.User.ShowAds)
		{
			if (Singleton<GameManager>.Instance.IAPManager.AdsRemoved())
			{
				Singleton<GameManager>.Instance.Settings.User.ShowAds = false;
			}
		}
	}

	void OnDisable()
	{
		EventManager.OnFacebookLoginEvent -= RefreshButtonFacebook;			
	}
	

	// Update is called once per frame
	private void Update()
	{
		UpdateInput();
	}


	public override bool OpenForm(EventData e)
	{			
		// The event must carry the scene name as a string under "scene".
		_currentScene = (string)e.Data["scene"];

		TryRescale();

		Refill();	
		return true;
	}




	private void Refill()
	{
		// In the "match3" scene, Quit is shown, Credits is hidden, and restart is offered except
		// on Challenge levels. In any other scene, Credits is the only one of these buttons shown,
		// and the social button is hidden in both branches.
		if (_currentScene == "match3")
		{
			ButtonQuit.SetActive(true);
			ButtonCredits.SetActive(false);
			ButtonFacebook.SetActive(false);

			if (Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType != LevelType.Challenge)
			{
				ButtonRestart.SetActive(true);				
			}
			else
			{
				ButtonRestart.SetActive(false);  
			}
		}
		else
		{
			ButtonCredits.SetActive(true);	
			ButtonQuit.SetActive(false);			
			ButtonRestart.SetActive(false);              
			ButtonFacebook.SetActive(false);          
		}


		// Assigning isOn and value fires the listeners from Awake when a value changes, so the
		// same settings values are written back through the Set methods.
		CheckboxAutoDialogs.isOn = Singleton<GameManager>.Instance.Settings.User.AutoDialogs;
		CheckboxTutorials.isOn = Singleton<GameManager>.Instance.Settings.User.Tutorials;

		ScrollbarMusic.value = Singleton<GameManager>.Instance.Settings.User.MusicVolume;
		ScrollbarSound.value = Singleton<GameManager>.Instance.Settings.User.SoundVolume;
		ScrollbarVoice.value = Singleton<GameManager>.Instance.Settings.User.VoiceVolume;
	}

	//Button click handlers
	public void ButtonCloseOnClick()
	{	
		Hide();
	}

	public void ButtonCreditsOnClick()
	{
		Hide();
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.CREDITS_SCENE);
	}		

	public void ButtonHelpOnClick()
	{
		Hide();
		
		// This asks for the help form opened at page 0, tagged with "options" as the caller.
		EventData eventData = new EventData("OnOpenFormNeededEvent");
		
		eventData.Data["form"] = UIConsts.FORM_ID.HELP;
		eventData.Data["caller"] = "options"; 
		eventData.Data["page"] = 0;
		
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}	
	
	public void ButtonRestartOnClick()
	{			
		// The window closes before the confirmation opens, and the restart itself is left to the
		// confirm window of type "confirm_restart".
		Hide();
			
		var eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
		eventData.Data["type"] = "confirm_restart"; //what dialog
		eventData.Data["parameter"] = string.Empty; //some parameter, will be printed int text
		
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}		

	public void ButtonQuitOnClick()
	{
		Hide();
		
		var eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
		eventData.Data["type"] = "confirm_quit"; //what dialog
		eventData.Data["parameter"] = string.Empty; //some parameter, will be printed int text
		
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}		

	public void ButtonFacebookOnClick()
	{
		// When logged in, the player is asked to confirm logout. When logged out with no network,
		// an information dialog shows the localized no-connection text; otherwise login starts,
		// and the button label is refreshed when the login event arrives.
		if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn()) 
		{
			var eventData = new EventData("OnOpenFormNeededEvent");
			eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			eventData.Data["type"] = "confirm_facebook_logout"; //what dialog
			eventData.Data["parameter"] = string.Empty; //some parameter, will be printed int text
			
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
		} 
		else 
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				var eventData = new EventData("OnOpenFormNeededEvent");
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
	}

	private void RefreshButtonFacebook(EventData e)
	{
		// ReInit also calls this with a new event object, and the argument is never read; only the
		// current login state decides the label.
		if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
		{
			ButtonFacebook.GetComponent<UIButton>().Label = Localer.GetText("FBButtonLogout");
		}
		else
		{
			ButtonFacebook.GetComponent<UIButton>().Label = Localer.GetText("FBButtonConnect");		
		}
	}		

	public void ButtonRemoveAddsOnClick()
	{
		IAPButton playerIAPButton = ButtonRemoveAdds.GetComponent<IAPButton>();
		
		string productId = playerIAPButton.productId;
		
		// The purchase fader opens only when the store knows the product and it can be bought now;
		// otherwise the click just logs a message.
		Product productProperties = IAPButton.IAPButtonStoreManager.Instance.GetProduct( productId );
		
		if( productProperties != null && productProperties.availableToPurchase )
		{
			var eventData = new EventData("OnOpenFormNeededEvent");
			eventData.Data["form"] = UIConsts.FORM_ID.PURCHASE_FADER;
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
		}
		else
		{
			Debug.Log( "Product is not available." );
		}
	}


	public void OnPurchaseSuccess(Product product)
	{
		MusicManager.playSound("buy_item_from_shop");

		Debug.Log("Purchased:" + product + "; transactionID=" + product.transactionID, 
			gameObject);

		// This hides the fader opened by ButtonRemoveAddsOnClick.
		Singleton<GameManager>.Instance.EventManager.CallOnHidePurchaseFaderEvent(null);

		// The 250 gold bonus is reported to analytics and then added to the user. Both calls use
		// the same amount, so change them together.
		MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Gold.ToString(), 
			250,
			"OptionsRemoveAdsGoldBonus",
			ItemSlotUIController.ShopRewardType.Gold.ToString());

		Singleton<GameManager>.Instance.Settings.User.AddGold(250);

		MelvedexAnalyticsWrapper.RemoveAdsEvent();
		// Ads are turned off and the remove-ads button disappears from this window.
		Singleton<GameManager>.Instance.Settings.User.ShowAds = false;
		ButtonRemoveAdds.SetActive(Singleton<GameManager>.Instance.Settings.User.ShowAds);
	}

	public void OnPruchaseFailed(Product product, PurchaseFailureReason e)
	{
		// A failure only logs, hides the fader and leaves the button visible if ads are still on.
		Debug.Log("product=" + product + "; reason=" + (e.ToString()), 
			gameObject);

		Singleton<GameManager>.Instance.EventManager.CallOnHidePurchaseFaderEvent(null);
		ButtonRemoveAdds.SetActive(Singleton<GameManager>.Instance.Settings.User.ShowAds);
	}

	private void OnMusicValueChanged(float value)
	{
		// Each slider and toggle change is passed straight to the settings object, with no
		// batching in this window.
		Singleton<GameManager>.Instance.Settings.SetMusicVolume(value);
	}
	
	private void OnSoundValueChanged(float value)
	{
		Singleton<GameManager>.Instance.Settings.SetSoundVolume(value);
	}	
	
	private void OnVoiceValueChanged(float value)
	{
		Singleton<GameManager>.Instance.Settings.SetVoiceVolume(value);
	}

	private void OnAutoDialogsValueChanged(bool value)
	{
		Singleton<GameManager>.Instance.Settings.SetAutoDialogs(value);
	}	
	
	private void OnTutorialsValueChanged(bool value)
	{
		Singleton<GameManager>.Instance.Settings.SetTutorials(value);
	}

	private void AddPopupsTriggers()
	{
		// Both triggers share one prefab, and each popup is parented to this window and shows the
		// text for its own text id.
		Object popupPref = Resources.Load("Prefabs/UI/options_window/AutosizedPopup");
		Transform parrentForPopup =  this.transform;

		//ShortDescriptionPopup
		GameObject zaPopup00 = CheckboxAutoDialogs.transform.Find("Label").gameObject;
		// The trigger sits on the checkbox's "Label" child, so the popup is tied to the label
		// text.
		PopupTrigger popupTrigger00 = zaPopup00.AddComponent<PopupTrigger>();

		popupTrigger00.SetPopupPrefab(popupPref);
		popupTrigger00.SetParentForPopup(parrentForPopup);
		popupTrigger00.SetTextId("AutoDialogsPopup");

		//ShortDescriptionPopup
		GameObject zaPopup01 = CheckboxTutorials.transform.Find("Label").gameObject;
		PopupTrigger popupTrigger01 = zaPopup01.AddComponent<PopupTrigger>();

		popupTrigger01.SetPopupPrefab(popupPref);
		popupTrigger01.SetParentForPopup(parrentForPopup);
		popupTrigger01.SetTextId("TutorialsPopup");
	}

	public override void ReInit()
	{
		base.ReInit();

		if (Singleton<GameManager>.Instance.Settings.User.ShowAds)
		{
			Singleton<GameManager>.Instance.Settings.User.ShowAds = 
				!(Singleton<GameManager>.Instance.IAPManager.AdsRemoved());
            Singleton<GameManager>.Instance.Settings.User.ShowAds = false;

        }
		// The remove-ads button is shown only while ShowAds is true.
		ButtonRemoveAdds.SetActive(Singleton<GameManager>.Instance.Settings.User.ShowAds);


		ButtonCredits.GetComponent<UIButton>().Label = Localer.GetText("Credits");
		ButtonQuit.GetComponent<UIButton>().Label = Localer.GetText("Quit");
		ButtonHelp.GetComponent<UIButton>().Label = Localer.GetText("Help");
		// This sets the social button label from the current login state.
		RefreshButtonFacebook(new EventData("OnFacebookLoginClosed"));

		ScrollbarMusicText.text = Localer.GetText("MusicVolume");
		ScrollbarSoundText.text = Localer.GetText("SoundVolume");
		ScrollbarVoiceText.text = Localer.GetText("VoiceVolume");
		
		CheckboxAutoDialogs.transform.Find("Label").GetComponent<Text>().text
				= Localer.GetText("AutoDialogs");
		CheckboxTutorials.transform.Find("Label").GetComponent<Text>().text
				= Localer.GetText("Tutorials");

		// With no lives left, the restart button is disabled and faded to half opacity through its
		// CanvasGroup; otherwise it is enabled at full opacity.
		if (Singleton<GameManager>.Instance.Player.Lives <= 0)
		{
			ButtonRestart.GetComponent<Button>().interactable = false;
			ButtonRestart.GetComponent<CanvasGroup>().alpha = 0.5f;
		}
		else
		{
			ButtonRestart.GetComponent<Button>().interactable = true;
			ButtonRestart.GetComponent<CanvasGroup>().alpha = 1.0f;
		}


	}
}
