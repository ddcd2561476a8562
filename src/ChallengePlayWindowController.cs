/*
 * Drives the challenge level's play window. OpenForm accepts three event shapes: justopen only
 * shows the window, play spends a life (unless the play came from an ad) and starts the level, and
 * level fills in the number, play or resume label, fewest moves, badge state and description. The
 * play button asks for confirmation if a different level is saved; otherwise TryPlayLevel leads to
 * PlayLevel, which stores the level and switches scene for challenge levels. OpenForm with a level
 * uses widgets found in Start, so Start must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengePlayWindowController : BaseUIController {
    /// <summary>
    /// Start sets this to -1 until a level event arrives.
    /// </summary>
    private int _level;
    private string _type;
    public PopupTrigger _popupTrigger;
    public GameObject BadgeBack { get; set; }
	public Text LevelText { get; set; }
	public Text LevelDescriptionText { get; set; }
	public Text FewestMovesText { get; set; }
	private Text _playButtonText;
	private UIButton _playButton;

	public override bool OpenForm(EventData e)
	{
		TryRescale ();
		// Keys are only tested for presence; apart from level and type, their values are never
		// read.
		bool justOpen = e.Data.ContainsKey ("justopen");
		if (justOpen) {
			return true;
		}
		bool play = e.Data.ContainsKey ("play");
		if (play) {
            // A play rewarded by an ad skips the life cost. Otherwise one life is spent, logged to
            // analytics and announced with sign - so listeners can update.
            bool fromAd = e.Data.ContainsKey("ad");
            if(!fromAd)
            {
                Singleton<GameManager>.Instance.Player.Lives--;
                MelvedexAnalyticsWrapper.SpendResource("Live", 1, "PlayLevel", "LiveReward");
                EventData eLevel = new EventData("OnLivesCountChangedEvent");
                eLevel.Data["sign"] = "-";
                Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(eLevel);
            }

			PlayLevel ();
			return false;
		} else {
		bool levelSent = e.Data.ContainsKey ("level");
			if (levelSent) {
				_level = (int)e.Data["level"];
				// The label reads Resume when this level is the one saved in progress.
				if (Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level) {
					_playButtonText.text = Localer.GetText ("Resume");
				} else {
					_playButtonText.text = Localer.GetText ("Play");
				}
				// With no lives left, only the saved level stays playable; any other level gets a
				// half-transparent, disabled button with its popup trigger turned on.
				if (Singleton<GameManager>.Instance.Player.Lives <= 0 &&
					Singleton<GameManager>.Instance.Player.SavedLevel != _level) {

					_playButton.Disable ();
					_playButton.GetComponent<CanvasGroup> ().alpha = 0.5f;
					_playButton.GetComponent<PopupTrigger> ().SetActive (true);
					_playButton.GetComponent<PopupTrigger> ().enabled = true;
					
				} else {
					_playButton.Enable ();
					_playButton.GetComponent<CanvasGroup> ().alpha = 1.0f;
					_playButton.GetComponent<PopupTrigger> ().SetActive (false);
					_playButton.GetComponent<PopupTrigger> ().enabled = false;
				}
				// Level events must also carry a type string; only challenge changes the
				// description text.
				_type = (string)e.Data["type"];
				LevelText.text = string.Format ("{0} {1}", Localer.GetText ("level"), _level);
				MatchLevelInfo info;
				// TryGetValue leaves info null when the level has no entry, so the fewest-moves
				// text keeps its previous value.
				Singleton<GameManager>.Instance.Settings.LevelsInfo.TryGetValue((int)e.Data ["level"], out info);
				if (info != null)
					FewestMovesText.text = string.Format (Localer.GetText ("FewestMoves"), info.FewestMoves);

                BadgeBack.SetActive (true);

				// Duration 0 makes the badge image transparent or opaque at once, depending on
				// whether this level's badge was earned.
				if (!Singleton<GameManager>.Instance.Settings.User.MapPointsData [_level.ToString ()].Badge) {
					if (_popupTrigger != null)
						_popupTrigger.enabled = true;
					BadgeBack.transform.Find ("Badge").GetComponent<Image> ().CrossFadeAlpha (0.0f, 0.0f, false);
				} else {
					if (_popupTrigger != null)
						_popupTrigger.enabled = true;
					BadgeBack.transform.Find ("Badge").GetComponent<Image> ().CrossFadeAlpha (1.0f, 0.0f, false);
				}

				if (_type == "challenge") {
					LevelDescriptionText.text = Localer.GetText("ChallengeLevelDescription");
				}
			}
		}
		return true;
	}

	// Use this for initialization
    void Start()
    {
		transform.localScale = Vector3.one;
        _level = -1;
		Transform window = transform.Find ("ChallengePlayWindowFon");
		LevelText = window.Find ("LevelText").GetComponent<Text>();
		LevelDescriptionText = window.Find ("LevelDescriptionText").GetComponent<Text>();
		FewestMovesText = window.Find ("FewestMovesText").GetComponent<Text>();

		transform.Find ("ButtonSendAll").gameObject.SetActive (false);
		transform.Find ("HeartIcon").gameObject.SetActive (false);

        BadgeBack = window.Find("BadgeBack").gameObject;
		// A stage index below the list length means a next threshold exists; the popup is filled
		// once here with the current count, threshold and reward.
		if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count >
			Singleton<GameManager>.Instance.Settings.User.BadgesStage)
		{
			Object prefab = Resources.Load ("Prefabs/UI/play_window/PlayWindowBadgePopup");
			Transform parent = transform;

			_popupTrigger = BadgeBack.AddComponent<PopupTrigger> ();
			_popupTrigger.SetPopupPrefab (prefab);
			_popupTrigger.SetParentForPopup (parent);
			_popupTrigger.SetTextId ("badge_rules_challenge");
			_popupTrigger.enabled = false;


			Transform popup = _popupTrigger.GetPopupScript ().transform;

			Text countText = popup.Find ("CountText").GetComponent<Text> ();
			countText.text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();

			string neededText = Localer.GetText ("BadgesNeeded");
			Vector2 nextStage = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
			int count         = (int)nextStage.x;
			int reward        = (int)nextStage.y;
			neededText = neededText.Replace ("{0}", count.ToString());
			popup.Find ("NeededText").GetComponent<Text>().text = neededText;

			popup.Find ("RewardAmount").GetComponent<Text>().text = reward.ToString();
		}


		Transform play = transform.Find("PlayWindowPlayButton");
		_playButton = play.GetComponent<UIButton> ();
		_playButtonText = play.Find ("Text").GetComponent<Text> ();
		PopupTrigger pt = _playButton.GetComponent<PopupTrigger> ();
		// The play button's popup trigger starts off, and only OpenForm turns it on when lives run
		// out.
		pt.SetActive (false);
		pt.enabled = false;
		// Windows that are not dynamic start hidden until they are opened.
		if (!Dynamic)
		    gameObject.SetActive(false);
	}


	public void StatisticWindowCloseButtonOnClick()
	{
		Hide ();
	}

	public void PlayWindowPlayButtonOnClick()
	{
		// A saved level of 0 or below means none is in progress; a different saved level opens the
		// abandon confirmation with parameter challenge instead of starting.
		if (Singleton<GameManager>.Instance.Settings.User.SavedLevel > 0 &&
			Singleton<GameManager>.Instance.Settings.User.SavedLevel != _level) {
			Hide ();
			EventData e = new EventData ("OnOpenFormNeededEvent");
			e.Data ["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			e.Data ["type"] = "confirm_abandon";
			e.Data ["parameter"] = "challenge";
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent (e);
		} else {
			TryPlayLevel ();
		}
	}

    private void TryPlayLevel()
    {
        // CouldShowAd returns false, so this goes straight to PlayLevel; in the other branch the
        // interstitial's callback starts the level.
        if (CouldShowAd())
        {
            Singleton<MelvedexAdsManager>.Instance.ShowInterstitial(HandleShowResult);
        }
        else
        {
            PlayLevel();
        }
    }

    private void HandleShowResult()
    {
        PlayLevel();
    }

    private bool CouldShowAd()
    {
        return false;
    }

    private void PlayLevel()
    {
        // The level is stored before any scene change, and only type challenge triggers the
        // transition.
        Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;
		if (!Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMatch3Tracks ();
		}
        if (_type == "challenge")
        {
            Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
        }
    }

	public override void ReInit()
    {
        base.ReInit();
    }
}
