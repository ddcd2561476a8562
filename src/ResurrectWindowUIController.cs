/*
 * Offered when a level is lost, with options to resurrect using a Boots powerup, buy one first,
 * retry or exit. OpenForm decides which of the resurrect, buy-resurrect and locked-info objects is
 * visible, based on the Boots unlock state and count. RefreshRetryButton greys out retry when no
 * lives remain. The resurrect and buy choices hide the window and, after the show tween time, send
 * a command through OnEventFromResurrectWindowEvent. Retry and exit clear the saved level, spend a
 * life and change scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResurrectWindowUIController : BaseUIController
{	
    private GameObject _resurrectButton;
    private GameObject _buyResurrectButton;
    private GameObject _lockedInfoText;

	protected override void Awake()
    {
		_resurrectButton = transform.Find ("ResurrectButton").gameObject;
        _buyResurrectButton = transform.Find("BuyResurrectButton").gameObject;

		_lockedInfoText = transform.Find ("ResurrectLockedInfo").gameObject;
	}

    void OnEnable()
    {
        // Subscribed only while the window is enabled, so the retry button refreshes on life
        // changes only while the window is active.
        EventManager.OnLivesCountChangedEvent += OnLivesCountChangedEvent;
    }

    void OnDisable()
    {
        EventManager.OnLivesCountChangedEvent -= OnLivesCountChangedEvent;

    }

    private void OnLivesCountChangedEvent(EventData eData)
    {
        RefreshRetryButton();
    }


	void Start()
    {
		gameObject.SetActive (false);
	}
				
	public override bool OpenForm (EventData e)
    {
        TryRescale();
		// A PowerUpsState value above zero counts as unlocked; when Boots is locked, both
		// resurrect buttons are hidden and only the info text shows.
		bool isUnlocked = GameManager.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Boots] > 0;

		if (isUnlocked)
        {
			bool isCountGreatherThenZero =  GameManager.Instance.Settings.User.PowerUpCounter[GameData.PowerUpType.Boots] > 0;

            _resurrectButton.SetActive(isCountGreatherThenZero);
            _buyResurrectButton.SetActive(!isCountGreatherThenZero);

            if(!isCountGreatherThenZero)
            {
                // The price text turns red when gold is below the Boots cost, for example 20 gold
                // against a cost of 25; equal gold shows white.
                if (GameManager.Instance.Player.GetGoldCount() < 
                    GameManager.Instance.GameData.XMLPowerUpData[GameData.PowerUpType.Boots].GoldBarsCosts)
                {
                    _buyResurrectButton.transform.Find("BootsPriceText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    _buyResurrectButton.transform.Find("BootsPriceText").GetComponent<Text>().color = Color.white;
                }
            }

            _lockedInfoText.SetActive (false);
		}
		else
        {
			_resurrectButton.SetActive (false);
            _buyResurrectButton.SetActive(false);
			_lockedInfoText.SetActive (true);
		}

        RefreshRetryButton();

        return true;
	}

    void RefreshRetryButton()
    {
        var retryButtonTransform = transform.Find("RetryButton");

        if (retryButtonTransform != null)
        {
            var canvasGroup = retryButtonTransform.GetComponent<CanvasGroup>();
            var button = retryButtonTransform.GetComponent<Button>();
            // Zero or negative lives dim the retry button to 0.4 alpha and make it
            // non-interactable; a missing child or component is skipped.
            bool isNoLives = GameManager.Instance.Player.Lives <= 0;

            if (canvasGroup != null)
            {
                canvasGroup.alpha = isNoLives ? 0.4f : 1f;
            }

            if (button != null)
            {
                button.interactable = !isNoLives;
            }            
        }
    }

	public void ResurrectButtonOnClick ()
    {
        Hide();
        // The handler is invoked by name after the hide tween time, so renaming it breaks the call
        // without a compile error.
        Invoke("ResurrectButtonOnClickHandler", UIConsts.SHOW_TWEEN_TIME);
    }

    public void ResurrectButtonOnClickHandler()
    {		
		EventData eventData = new EventData ("OnEventFromResurrectWindowEvent");
		eventData.Data ["command"] = "resurrect";

		GameManager.Instance.EventManager.CallOnEventFromResurrectWindowEvent (eventData);
    }

    public void BuyResurrectButtonOnClick()
    {
        Hide();
        Invoke("BuyResurrectButtonOnClickHandler", UIConsts.SHOW_TWEEN_TIME);
    }

    public void BuyResurrectButtonOnClickHandler()
    {
        EventData eventData = new EventData("OnEventFromResurrectWindowEvent");
        eventData.Data["command"] = "buyresurrect";
        if (GameManager.Instance.Player.GetGoldCount() <
            GameManager.Instance.GameData.XMLPowerUpData[GameData.PowerUpType.Boots].GoldBarsCosts)
        {
            // Added only when the player cannot afford Boots; it is the key the powerup buy window
            // checks to show its resurrect patch.
            eventData.Data["resurrect_patch"] = true;
        }
        GameManager.Instance.EventManager.CallOnEventFromResurrectWindowEvent(eventData);
    }

    private void UseLife()
    {
        EventData eventData = new EventData("OnEventFromResurrectWindowEvent");
        // The exit-or-retry command is sent before a life is deducted; with no lives left the
        // command is still sent, but nothing is subtracted.
        eventData.Data ["command"] = "exitorretry_resurrect";
		GameManager.Instance.EventManager.CallOnEventFromResurrectWindowEvent (eventData);

		if (GameManager.Instance.Settings.User.Lives > 0)
        {
			GameManager.Instance.Settings.User.Lives--;
			MelvedexAnalyticsWrapper.SpendResource ("Live", 1, "PlayLevel", "LiveReward");

			EventData e = new EventData ("OnLivesCountChangedEvent");
			e.Data ["sign"] = "-";
			GameManager.Instance.EventManager.CallOnLivesCountChangedEvent (e);
		}
	}

    public void RetryButtonOnClick()
    {
        // The failure is logged with the current star points before the saved level is cleared and
        // a life is spent.
        MelvedexAnalyticsWrapper.LevelFail (GameManager.Instance.Settings.User.GetCurrentLevelName(),
            GameManager.Instance.Player.MatchBoardData.Scores.StarPoints);

        GameManager.Instance.Settings.User.ClearSavedLevel();
        UseLife();
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
    }

   public void ExitButtonOnClick()
    {
        MelvedexAnalyticsWrapper.LevelFail (GameManager.Instance.Settings.User.GetCurrentLevelName(),
            GameManager.Instance.Player.MatchBoardData.Scores.StarPoints);

		GameManager.Instance.Settings.User.ClearSavedLevel();
		UseLife ();
		GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
	}
}
