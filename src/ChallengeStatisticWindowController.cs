/*
 * Shows the result of a challenge level by comparing moves used with the fewest possible, then
 * awards a slot token and saves progress. Start looks up its child widgets, sets up the badge
 * popup and hides the window, so OpenForm has to run after Start. OpenForm runs the check-mark,
 * token and badge fades with fixed delays and records the win. If the player matched the fewest
 * moves, it schedules TryGetRewardForBadges 1.5 seconds later to grant gold for one badge
 * milestone. Closing to the map stays blocked through _canClose until a save succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeStatisticWindowController : BaseUIController
{
    public GameObject ReplayButton;
    public GameObject BadgeBack;

    public Text LevelText;

    public Text FewestMovesText;
    public Text MovesUsedText;

    public Text FewestMovesCounterText;
    public Text MovesUsedCounterText;

    public CanvasGroup GreenCheck;
    public CanvasGroup RedCross;

    public CanvasGroup TokenGreenCheck;
    public CanvasGroup TokenRedCross;

    public CanvasGroup RewardIcon;

    //popup
    public PopupTrigger _popupTrigger;
    /// <summary>
    /// Gates ButtonYesOnClick. It is cleared on every open and set again only in a successful save
    /// callback, so a failed save leaves the map button doing nothing.
    /// </summary>
    private bool _canClose = false;

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        int levelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;

        ReplayButton.SetActive(false);

        MapPointData pointData;
        // Stays false when the level has no map-point entry, which treats a level never recorded
        // as one with no badge.
        bool haveBage = false;
        if (Singleton<GameManager>.Instance.Player.MapPointsData.TryGetValue(levelNumber.ToString(), out pointData))
        {
            haveBage = pointData.Badge;
        }

        LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), levelNumber);
        // Passing an empty string fills the localized placeholder with nothing, so the label is
        // shown without a number.
        FewestMovesText.text = string.Format(Localer.GetText("FewestMoves"), string.Empty);
        MovesUsedText.text = string.Format(Localer.GetText("MovesUsed"), string.Empty);

        FewestMovesCounterText.text = Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves.ToString();
        MovesUsedCounterText.text = Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed.ToString();

        // True when moves used is at or below the fewest, e.g. 12 used against 12 fewest gives
        // true and 13 gives false.
        bool isAllMovesUsed = (Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed <= Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves);

        // All four marks start invisible so that only the chosen ones fade in. Otherwise marks
        // from an earlier opening would still show.
        GreenCheck.alpha = 0f;
        RedCross.alpha = 0f;
        TokenGreenCheck.alpha = 0f;
        TokenRedCross.alpha = 0f;

        // Only the no-token branch uses this, to hide the badge image at once.
        Image badgeImage = BadgeBack.transform.Find("Badge").GetComponent<Image>();

        MatchHelperTools.FadeInCanvasGroup(isAllMovesUsed ? GreenCheck : RedCross, 0.3f).setDelay(1f);

        // A badge already earned on this level is shown half-faded and no second token is given,
        // even if the moves matched again.
        if (haveBage)
        {
            TokenGreenCheck.alpha = 0.5f;
            BadgeBack.transform.Find("Badge").GetComponent<CanvasGroup>().alpha = 1f;
            RewardIcon.alpha = 0.5f;
        }
        else if (isAllMovesUsed)
        {
            MatchHelperTools.FadeInCanvasGroup(TokenGreenCheck, 0.3f).setDelay(1.5f);
			// The sound plays at 1 second, about when the moves check appears, a little before the
			// token fades in at 1.5 seconds.
			LeanTween.delayedCall(1f, () => { 
				MusicManager.playSound ("collect_item");
			});
			
            //gain Token
            CanvasGroup BadgeBackCG = BadgeBack.transform.Find("Badge").GetComponent<CanvasGroup>();
            BadgeBackCG.alpha = 0f;
            MatchHelperTools.FadeInCanvasGroup(BadgeBackCG, 0.3f).setDelay(1.5f);
            GiveReward();
        }
        else
        {
            MatchHelperTools.FadeInCanvasGroup(TokenRedCross, 0.3f).setDelay(1.5f);
            badgeImage.CrossFadeAlpha(0f, 0f, false);
        }

        BadgeBack.SetActive(true);

        // The win is recorded only when RestoreLevelNumberAfterLevelList is zero.
        if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
        {
            Singleton<GameManager>.Instance.Player.OnWinLevel(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars, isAllMovesUsed, Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
        }

        UpdateBadgePopoup();
        _canClose = false;
        if (isAllMovesUsed)
        {
            // Invoke looks the method up by its name, so this string has to follow any rename of
            // TryGetRewardForBadges.
            Invoke("TryGetRewardForBadges", 1.5f);
        }
        else
        {
            // With no token earned there is no badge step, so closing and replay become available
            // at once and progress is saved here.
            _canClose = true;
            ReplayButton.SetActive(true);
            Singleton<GameManager>.Instance.Settings.Save(success =>
            {
                if (success)
                {
                }
                else
                {
                    Debug.LogError("Success=false");
                }
            }, true, false);
        }

        return true;
    }

    void GiveReward()
    {
        // Adds exactly one slot token per call. OpenForm calls this only on the branch where the
        // level had no badge yet.
        Singleton<GameManager>.Instance.Player.SlotTokens++;   

        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Token.ToString(), 1, "ChallengeLevelReward", GameData.ShopItemType.SlotToken.ToString());
    }

    /// <summary>
    /// The Find calls replace any fields set in the inspector, so the child names here must match
    /// the prefab hierarchy.
    /// </summary>
    private void Start()
    {
        transform.localScale = Vector3.one;
        Transform ChallengeStatisticWindowFon = transform.Find("ChallengeStatisticWindowFon");

        LevelText = ChallengeStatisticWindowFon.Find("LevelText").GetComponent<Text>();
        FewestMovesText = ChallengeStatisticWindowFon.Find("FewestMovesText").GetComponent<Text>();
        FewestMovesCounterText = ChallengeStatisticWindowFon.Find("FewestMovesCounterText").GetComponent<Text>();
        MovesUsedText = ChallengeStatisticWindowFon.Find("MovesUsedText").GetComponent<Text>();
        MovesUsedCounterText = ChallengeStatisticWindowFon.Find("MovesUsedCounterText").GetComponent<Text>();

        GreenCheck = ChallengeStatisticWindowFon.Find("MovesCheck").GetComponent<CanvasGroup>();
        RedCross = ChallengeStatisticWindowFon.Find("MovesCross").GetComponent<CanvasGroup>();
        TokenGreenCheck = ChallengeStatisticWindowFon.Find("TokenCheck").GetComponent<CanvasGroup>();
        TokenRedCross = ChallengeStatisticWindowFon.Find("TokenCross").GetComponent<CanvasGroup>();

        RewardIcon = ChallengeStatisticWindowFon.Find("RewardIcon").GetComponent<CanvasGroup>();

        ReplayButton = transform.Find("ChallengeStatisticRestartButton").gameObject;
        BadgeBack = ChallengeStatisticWindowFon.Find("BadgeBack").gameObject;

        // The badge popup is built only while some badge stage remains. After the last stage,
        // _popupTrigger stays null and UpdateBadgePopoup does nothing.
        if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
        {
            Object popupBadges = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
            Transform popupBadgesRectParent = transform;
            _popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
            _popupTrigger.SetPopupPrefab(popupBadges);
            _popupTrigger.SetParentForPopup(popupBadgesRectParent);
            _popupTrigger.SetTextId("badge_rules_challenge");
            _popupTrigger.enabled = true;
            UpdateBadgePopoup();
        }
        
        // Deactivating at the end leaves the window hidden until it is opened, with its references
        // already found.
        gameObject.SetActive(false);
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    public void ButtonYesOnClick()
    {
        if (!_canClose)
        {
            return;
        }
        // The map track is started here only when SWITCH_MUSIC_IN_START is off.
        if (!Consts.SWITCH_MUSIC_IN_START)
        {
            MusicManager.PlayMapTrack();
        }
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
    }

    public void ChallengeStatisticRestartButtonOnClick()
    {
        Hide();
        // The restart event is delayed by the hide tween time, so the window finishes hiding
        // before the level restarts.
        Invoke("RestartLevel", UIConsts.HIDE_TWEEN_TIME);
    }

    private void RestartLevel()
    {
        EventData e = new EventData("OnQuickRestartLevelPressed");
        Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(e);
    }

    /// <summary>
    /// Each XMLbadgesData entry holds the badges needed in x and the gold reward in y, and
    /// BadgesStage indexes it. For example, at stage 2 with entry (10, 50) and 12 badges, 50 gold
    /// is added and the stage becomes 3. Only one stage is granted per call, even if the badge
    /// count already passes the next threshold.
    /// </summary>
    private void TryGetRewardForBadges()
    {
        int currentBage = Singleton<GameManager>.Instance.Settings.User.BadgesStage;
        // Once every stage has been claimed, nothing is granted and the method only saves, which
        // still unlocks closing.
        if (currentBage >= Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
        {
            UpdateBadgePopoup();
            Singleton<GameManager>.Instance.Settings.Save(success =>
            {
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

        Vector2 rewardData = Singleton<GameManager>.Instance.GameData.XMLbadgesData[currentBage];
        int neededBages = (int)rewardData.x;
        int goldReward = (int)rewardData.y;

        if (Singleton<GameManager>.Instance.Settings.User.Badges >= neededBages)
        {
            // The animation starts half a second later, but the gold and stage change are applied
            // at once so the save below includes them.
            LeanTween.delayedCall(0.5f, () => { BadgeCompleteAnimation(goldReward); });
            Singleton<GameManager>.Instance.Settings.User.AddGoldWithoutMessage(goldReward);
            Singleton<GameManager>.Instance.Settings.User.BadgesStage = currentBage + 1;
        }
        UpdateBadgePopoup();
        Singleton<GameManager>.Instance.Settings.Save(success =>
        {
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
        // The animation is parented to this window with worldPositionStays false and then moved
        // onto the badge.
        GameObject BadgeCompleteAnimationCell = (GameObject)Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof(GameObject));
        GameObject current = Instantiate(BadgeCompleteAnimationCell, transform.position, transform.rotation) as GameObject;
        current.transform.SetParent(transform, false);
        current.transform.position = BadgeBack.transform.position;
        current.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);

        // некая фигня, чтобы обновились данные в top панельке
        Singleton<GameManager>.Instance.Settings.User.AddGold(0);
    }

    /// <summary>
    /// Updates the badge count, the badges needed for the next stage and its gold reward in the
    /// popup.
    /// </summary>
    private void UpdateBadgePopoup()
    {
        if (_popupTrigger == null)
        {
            return;
        }
        Transform raycastMenu = _popupTrigger.GetPopupScript().transform;

        Text text = raycastMenu.Find("CountText").GetComponent<Text>();
        text.text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();

        string neededText = Localer.GetText("BadgesNeeded");

        // After the last stage, the needed and reward texts keep their earlier values and only the
        // count is refreshed.
        if (Singleton<GameManager>.Instance.Settings.User.BadgesStage >= Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
        {
            return;
        }

        Vector2 rewardData = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
        int neededBages = (int)rewardData.x;
        int goldReward = (int)rewardData.y;

        // Only the literal "{0}" is replaced, so other placeholders in the localized text stay as
        // they are.
        neededText = neededText.Replace("{0}", neededBages.ToString());

        Text neededTextObj = raycastMenu.Find("NeededText").GetComponent<Text>();
        neededTextObj.text = neededText;

        Text rewardAmountText = raycastMenu.Find("RewardAmount").GetComponent<Text>();
        rewardAmountText.text = goldReward.ToString();
    }
}
