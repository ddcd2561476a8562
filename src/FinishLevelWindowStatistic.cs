/*
 * Fills the level-finish statistics panel and attaches a badge-progress popup to the badge image.
 * Start builds the popup only when another badge stage exists. It fills the popup with the
 * player's badge count and the needed count and reward of the current stage. InitData writes the
 * move bonus and each collected/total counter from the board statistics. It shows the badge front
 * only if the current level's map point has a badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishLevelWindowStatistic : MonoBehaviour {

    public Text MovesBonusText;
    public Text MovesCounterText;
    public Text TreasureChestsCounterText;
    public Text ResourceVeinsCounterText;
    public Text RocksCounterText;
    public Text GroundTilesCounterText;
    public Text CratesCounterText;
    public GameObject Badge;
    public GameObject BadgeFront;
    public PopupTrigger _popupTrigger;

    // Use this for initialization
    void Start () {

        GameObject obBadgePopup = UnityEngine.Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup") as GameObject;
        Transform parTransform = transform;

        // The count check keeps the stage index used below in range; once every stage is passed,
        // no popup is attached.
        if (GameManager.Instance.GameData.XMLbadgesData.Count > GameManager.Instance.Settings.User.BadgesStage)
        {
            _popupTrigger = Badge.AddComponent<PopupTrigger>();
            _popupTrigger.SetPopupPrefab(obBadgePopup);
            _popupTrigger.SetParentForPopup(parTransform);
            _popupTrigger.SetTextId("badge_rules");
            // The trigger stays disabled while its popup texts are filled and is enabled only
            // afterwards.
            _popupTrigger.enabled = false;

            Transform popup = _popupTrigger.GetPopupScript().transform;

            popup.Find("CountText").GetComponent<Text>().text = GameManager.Instance.Settings.User.Badges.ToString();

            string text = Localer.GetText("BadgesNeeded");
            // Each stage entry packs the needed badge count in x and the reward in y, both
            // truncated to int. For an entry of (10, 50), the needed text gets "10" in place of
            // "{0}" and the reward reads "50".
            Vector2 value = GameManager.Instance.GameData.XMLbadgesData[GameManager.Instance.Settings.User.BadgesStage];
            int needCount = (int)value.x;
            int rewardCount = (int)value.y;
            text = text.Replace("{0}", needCount.ToString());

            popup.Find("NeededText").GetComponent<Text>().text = text;
            popup.Find("RewardAmount").GetComponent<Text>().text = rewardCount.ToString();

            _popupTrigger.enabled = true;
        }
    }

    public void ButtonCloseOnClick()
    {
        GameObject canvas = transform.parent.gameObject;
        // SendMessage calls ButtonCloseOnClick by name on the parent's components, so the actual
        // close is handled there.
        canvas.SendMessage("ButtonCloseOnClick");
    }

    public void InitData()
    {
        //init MovesBonusText
        MatchBoardData boardData = GameManager.Instance.Player.MatchBoardData;
        // The bonus is the board's move count times the per-move points constant, inserted into
        // the localized format.
        MovesBonusText.text = string.Format(Localer.GetText("FinishMoveBonus"), boardData.MoveCount * MatchConsts.POINTS_FOR_MOVE_BONUS);

        //init MovesCounterText
        MovesCounterText.text = boardData.MoveCount.ToString();

        //init TreasureChestsCounterText
        TreasureChestsCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.TrasureChestsOpened, boardData.BadgeStatistic.TrasureChestsTotal);

        //init ResourceVeinsCounterText
        ResourceVeinsCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.ResourceVeinsDepleted, boardData.BadgeStatistic.ResourceVeinsTotal);

        RocksCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.ItemsInStonesCollected, boardData.BadgeStatistic.ItemsInStonesTotal);

        //init GroundTilesCounterText
        GroundTilesCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.GroundTilesCollected, boardData.BadgeStatistic.GroundTilesTotal);

        //init CratesCounterText
        CratesCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.ClearedCrates, boardData.BadgeStatistic.TotalCrates);

        //get actual badge
        MapPointData mapPointData = null;
        bool badge = false;
        // Map points are keyed by the level number as a string; a level with no entry counts as
        // having no badge, so the front is hidden.
        if (GameManager.Instance.Player.MapPointsData.TryGetValue(GameManager.Instance.Player.CurrentLevelNumber.ToString(), out mapPointData))
        {
            badge = mapPointData.Badge;
        }
        if (!badge)
        {
            BadgeFront.SetActive(false);
        }
        else
        {
            BadgeFront.SetActive(true);
        } 
    }
}
