/*
 * Play window for a cave level. Start caches its texts, icon, badge and play button, and builds a
 * badge popup only while badge stages remain. OpenForm handles three event kinds: justopen only
 * rescales, play spends a life and starts the level, and level fills the window for that level
 * number. Pressing play asks to confirm abandoning another saved level, or starts this one by
 * setting the current level and moving to the match-3 scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpecialPlayWindowUIController : BaseUIController
{
	public GameObject BadgeBack { get; set; }

	public Text LevelText { get; set; }
	public Text LevelDescriptionText { get; set; }

	private Int32 _level;

	public PopupTrigger _popupTrigger;
	private GameObject _iconCave;

	private UIButton _playButton;
	private Text _playButtonText;

	public override Boolean OpenForm(EventData e)
	{
		TryRescale();

		
		// A justopen event only rescales and keeps the window's current contents.
		if (e.Data.ContainsKey("justopen"))
		{
			return true;
		}
		
		// A play event spends one life and starts the level unless an ad key is also present;
		// either way it returns false.
		if (e.Data.ContainsKey("play"))
		{
			if(!e.Data.ContainsKey("ad"))
			{
				Singleton<GameManager>.Instance.Player.Lives--;
				MelvedexAnalyticsWrapper.SpendResource("Live", 1, "PlayLevel", "LiveReward");
				EventData eData = new EventData("OnLivesCountChangedEvent");
				eData.Data["sign"]="-";
				Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(eData);
				PlayLevel();
			}
			return false;
		}

		if (e.Data.ContainsKey("level"))
		{
			_level = (Int32)e.Data["level"];

			if (Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level)
			{
				_playButtonText.text = Localer.GetText("Resume");
			}
			else
			{
				_playButtonText.text = Localer.GetText("Play");
			}

			// Play is disabled when no lives remain, except for the saved level, which can still
			// be resumed; the popup trigger is switched on only while play is disabled.
			if (Singleton<GameManager>.Instance.Player.Lives <= 0 && Singleton<GameManager>.Instance.Player.SavedLevel != _level)
			{
				_playButton.Disable();
				_playButton.GetComponent<CanvasGroup>().alpha = 0.5f;
				_playButton.GetComponent<PopupTrigger>().SetActive(true);
				_playButton.GetComponent<PopupTrigger>().enabled = true;
			}
			else
			{
				_playButton.Enable();
				_playButton.GetComponent<CanvasGroup>().alpha = 1.0f;
				_playButton.GetComponent<PopupTrigger>().SetActive(false);
				_playButton.GetComponent<PopupTrigger>().enabled = false;
			}

			LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), _level);

			BadgeBack.SetActive(true);

			if (_popupTrigger != null)
			{
				_popupTrigger.enabled = true;
			}


			MapPointData mapPointData = null;
			Singleton<GameManager>.Instance.Settings.User.MapPointsData.TryGetValue(_level.ToString(), out mapPointData);

			// The badge fades out only when saved map data exists and has no badge; a level with
			// no data shows it fully. A zero duration applies the alpha at once.
			if (mapPointData != null && !mapPointData.Badge)
			{
				BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(0.0f, 0.0f, false);
			}
			else
			{
				BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(1.0f, 0.0f, false);
			}

			LevelDescriptionText.text = Localer.GetText("CaveLevelDescription");

			_iconCave.SetActive(true);
		}

		return true;
	}

	private void Start()
	{
		transform.localScale = Vector3.one;
		_level = -1;

		Transform background = transform.Find("SpecialPlayWindowFon");

		LevelText = background.Find("LevelText").GetComponent<Text>();

		LevelDescriptionText = background.Find("LevelDescriptionText").GetComponent<Text>();

		//Icon1 - cave
		_iconCave = background.Find("Icon1").gameObject;

		BadgeBack = background.Find("BadgeBack").gameObject;

		transform.Find("ButtonSendAll").gameObject.SetActive(false);
		transform.Find("HeartIcon").gameObject.SetActive(false);

		// BadgesStage indexes XMLbadgesData, so the popup is built only while the stage is below
		// its count; x of the entry is the badges needed and y the reward.
		if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
		{
			UnityEngine.Object popup = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
			Transform par = transform;
			_popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
			_popupTrigger.SetPopupPrefab(popup);
			_popupTrigger.SetParentForPopup(par);
			_popupTrigger.SetTextId("badge_rules_cave");
			_popupTrigger.enabled = false;

			Transform popupTransform = _popupTrigger.GetPopupScript().transform;

			popupTransform.Find("CountText").GetComponent<Text>().text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();
			string neededText = Localer.GetText("BadgesNeeded");
			Vector2 aa = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
			Int32 neededCount = (Int32)aa.x;
			Int32 rewardCount = (Int32)aa.y;
			neededText = neededText.Replace("{0}", neededCount.ToString());
			popupTransform.Find("NeededText").GetComponent<Text>().text = neededText;
			popupTransform.Find("RewardAmount").GetComponent<Text>().text = rewardCount.ToString();
		}


		Transform playButtonTransform = transform.Find("PlayWindowPlayButton");
		_playButton = playButtonTransform.GetComponent<UIButton>();
		_playButtonText = playButtonTransform.Find("Text").GetComponent<Text>();

		PopupTrigger playButtonPopupTrigger = _playButton.GetComponent<PopupTrigger>();
		playButtonPopupTrigger.SetActive(false);
		playButtonPopupTrigger.enabled = false;

		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	public void StatisticWindowCloseButtonOnClick()
	{
		Hide();
	}

	public void PlayWindowPlayButtonOnClick()
	{
		// A different saved level in progress would be abandoned, so a confirmation window with
		// the cave parameter opens instead.
		if (Singleton<GameManager>.Instance.Settings.User.SavedLevel > 0 && Singleton<GameManager>.Instance.Settings.User.SavedLevel != _level)
		{
			Hide();

			EventData eData = new EventData("OnOpenFormNeededEvent");
			eData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			eData.Data["type"] = "confirm_abandon";
			eData.Data["parameter"] = "cave";

			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
		}
		else
		{
			TryPlayLevel();
		}
	}

	private void TryPlayLevel()
	{
		// The interstitial runs only when CouldShowAd is true, and its result handler plays the
		// level after it.
		if(CouldShowAd())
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

	bool CouldShowAd()
	{
		return false;
	}

	private void PlayLevel()
	{
		Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;
		// Match-3 tracks are started here only when music is not switched at scene start.
		if(!Consts.SWITCH_MUSIC_IN_START)
		{
			MusicManager.PlayMatch3Tracks();
		}
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
	}

	public override void ReInit()
	{
		base.ReInit();
	}
}
