/*
 * Runs the cave level's results window. On opening it shows the level number, fades in the check
 * mark and records the win. After 1.5 seconds it checks whether the badge count has reached the
 * next badge stage; if so, it grants that stage's gold, advances the stage and plays a badge
 * animation. Either way it refreshes the badge popup and saves settings, and only a successful
 * save lets the close button move to the map scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaveStatisticWindowUIController : BaseUIController {
    public GameObject BadgeBack;
	public Text LevelText;
	private PopupTrigger _popupTrigger;

	/// <summary>
	/// Check-mark group; it is made transparent on each open and fades in over 0.3 seconds after a
	/// one-second delay.
	/// </summary>
	private CanvasGroup _check;
	/// <summary>
	/// Only a successful save callback in TryGetRewardForBadges sets this to true; a failed save
	/// leaves it false, so ButtonYesOnClick keeps returning early.
	/// </summary>
	private bool _canClose;

	public override bool OpenForm(EventData e)
	{
		TryRescale ();
		int lvlNum = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
		LevelText.text = string.Format ("{0} {1}", Localer.GetText ("level"), lvlNum);
        BadgeBack.SetActive(true);

		if (_popupTrigger != null)
			_popupTrigger.enabled = true;

		// A duration of 0 makes the badge fully opaque at once.
		BadgeBack.transform.Find ("Badge").GetComponent<Image> ().CrossFadeAlpha (1.0f, 0.0f, false);

		_check.alpha = 0f;
		MatchHelperTools.FadeInCanvasGroup (_check,0.3f).setDelay (1f);
		LeanTween.delayedCall (1f, () => {
			MusicManager.playSound ("collect_item");
		});
		// The win is recorded only when this value is 0; any other value skips OnWinLevel, so
		// stars and points are not written.
		if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0) {
			Singleton<GameManager>.Instance.Player.OnWinLevel (lvlNum.ToString(), Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars, true, Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
		}
		UpdateBadgePopoup ();
        // The delay lets the one-second check-mark fade and sound come first. Invoke finds the
        // method by its name string, so renaming the method silently stops the reward step.
        Invoke("TryGetRewardForBadges", 1.5f);
        _canClose = false;
        return true;
	}

	// Use this for initialization
    void Start()
    {
		transform.localScale = Vector3.one;
		Transform window = transform.Find ("CaveStatisticWindowFon");
		_check = window.Find ("Check").GetComponent<CanvasGroup> ();

		LevelText = window.Find ("LevelText").GetComponent<Text>();
        BadgeBack = window.Find("BadgeBack").gameObject;

		// Once the stage index reaches the length of the stage list, every badge reward has been
		// claimed, so no popup trigger is built.
		if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count <=
			Singleton<GameManager>.Instance.Settings.User.BadgesStage)
		{
			gameObject.SetActive (false);
			return;
		}

		Object prefab = Resources.Load ("Prefabs/UI/play_window/PlayWindowBadgePopup");
		Transform parent = transform;

		// The trigger starts disabled and OpenForm enables it.
		_popupTrigger = BadgeBack.AddComponent<PopupTrigger> ();
		_popupTrigger.SetPopupPrefab (prefab);
		_popupTrigger.SetParentForPopup (parent);
		_popupTrigger.SetTextId ("badge_rules_cave");
		_popupTrigger.enabled = false;

		UpdateBadgePopoup ();
		gameObject.SetActive (false);
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    public void ButtonYesOnClick()
	{
		if (!_canClose)
			return;
		if (!Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMapTrack();
		}
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
    }

    private void TryGetRewardForBadges()
    {
        int stage = Singleton<GameManager>.Instance.Settings.User.BadgesStage;

        // Past the last stage there is no reward to grant, but settings are still saved so that
        // the close button unlocks.
        if (stage >= Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
        {
			UpdateBadgePopoup ();
            Singleton<GameManager>.Instance.Settings.Save(delegate (bool success) {
                if (success)
                {
                    _canClose = true;
                }
                else
                {
                    Debug.LogError("Success=false");
                }
            }, true, false);
            return;
        }
        // Each entry holds the badge threshold in x and the gold reward in y; with (10, 50) and 12
        // badges, 50 gold is granted and the stage moves on by one.
        Vector2 nextStage = Singleton<GameManager>.Instance.GameData.XMLbadgesData[stage];

        int badgesMoreThan    = (int)nextStage.x;
        int goldReward        = (int)nextStage.y;

        // Only one stage is checked per opening, so a count that clears several thresholds
        // advances one stage each time.
        if (Singleton<GameManager>.Instance.Settings.User.Badges >= badgesMoreThan)
        {
            LeanTween.delayedCall(0.5f, delegate ()
            {
                BadgeCompleteAnimation(goldReward);
            });
            // Gold is added silently now, while the animation follows 0.5 seconds later.
            Singleton<GameManager>.Instance.Settings.User.AddGoldWithoutMessage(goldReward);
            Singleton<GameManager>.Instance.Settings.User.BadgesStage = stage + 1;
        }
		// Refreshing after the stage may have advanced makes the popup show the next threshold.
		UpdateBadgePopoup ();
        Singleton<GameManager>.Instance.Settings.Save(delegate (bool success) {
            if (success)
            {
                _canClose = true;
            }
            else
            {
                Debug.LogError("Success=false");
            }
        }, true, false);
    }

    private void BadgeCompleteAnimation(int amount)
    {
        GameObject obj = (GameObject)Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof(GameObject));
        GameObject newObj = (GameObject)GameObject.Instantiate(obj, transform.position, transform.rotation);
        newObj.transform.SetParent(transform, false);
        // The animation is created under this window, then moved onto the badge's world position.
        newObj.transform.position = BadgeBack.transform.position;

        newObj.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);
        Singleton<GameManager>.Instance.Settings.User.AddGold(0);//refresh hero bar gold
    }

	private void UpdateBadgePopoup()
	{
		// A null trigger means Start skipped popup setup. Past the last stage there is no next
		// threshold to index.
		if (_popupTrigger == null)
			return;
		if (Singleton<GameManager>.Instance.Settings.User.BadgesStage >=
			Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
			return;

		Transform popup = _popupTrigger.GetPopupScript ().transform;

		Text countText = popup.Find ("CountText").GetComponent<Text> ();
		countText.text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();

		string neededText = Localer.GetText ("BadgesNeeded");
		Vector2 nextStage = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
		int count         = (int)nextStage.x;
		int reward        = (int)nextStage.y;
		// The localized text carries a {0} placeholder, which is replaced by the threshold count.
		neededText = neededText.Replace ("{0}", count.ToString());
		popup.Find ("NeededText").GetComponent<Text>().text = neededText;

		popup.Find ("RewardAmount").GetComponent<Text>().text = reward.ToString();
	}

}
