/*
 * Fills a quest card from the quest's XML data: up to four required-item slots, the quest name and
 * description, and a reward sprite with its description. Awake builds the four slots as a 2×2 grid
 * and caches the new-quest text, so Init must come after Awake, and Start then writes the static
 * labels through ReInit. Here the reward is only shown, never credited, and the reward image keeps
 * the size it has in the layout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuestWindowInnerData : MonoBehaviour {
    /// <summary>
    /// The top-left slot position and the step between slots, both set in Awake.
    /// </summary>
    private Vector3 _slotsPos;
    private float _slotSize;

    public GameObject SlotPrefab;

    /// <summary>
    /// The four slots in row order: 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right.
    /// </summary>
    private List<QuestSlot> _requiredSlots;

    private string _quest = string.Empty;

    private Text _newQuestText;

    /// <summary>
    /// The switch below picks its entries by fixed index, so the list must reach every index used.
    /// </summary>
    public List<Sprite> RewardSprites;

    /// <summary>
    /// isScreenCoords is passed to every slot, where it switches the popup to screen coordinates
    /// and turns off its trigger.
    /// </summary>
    public void Init(string quest, bool isScreenCoords = false) {
        _quest = quest;

        // All four slots are hidden first, and RefillSlot shows one again for each required item,
        // so a quest with two items leaves slots 2 and 3 hidden. Slot i takes required item i, so
        // a quest can list at most four.
        for (int i=0; i<4; ++i) {
            _requiredSlots[i].gameObject.SetActive(false);
        }

        QuestData questData = Singleton<GameManager>.Instance.GameData.XMLquestsData[_quest];

        GameData.RewardType reward = questData.Reward;
        string rewardInfo = questData.RewardInfo;

        for (int i = 0; i < questData.RequiredItems.Count; i++) {
            GameData.ItemType item = questData.RequiredItems[i].Id;
            int itemsNeeded = questData.RequiredItems[i].Count;

            // The enough-or-short result is not used here, because the slot colours itself.
            _requiredSlots[i].RefillSlot(item, itemsNeeded, isScreenCoords);
        }

        transform.Find("QuestDescription").GetComponent<Text>().text = Localer.GetText("descr_" + _quest);
        transform.Find("QuestName").GetComponent<Text>().text = Localer.GetText(_quest);

        // Makes the same artifact-to-gold swap as the after-quest card, so a finished collection
        // shows the gold reward.
        if (reward == GameData.RewardType.RT_Artifact && Singleton<GameManager>.Instance.Settings.IsAllArtifactsCollected()) {
            reward = GameData.RewardType.RT_Gold;
            rewardInfo = Consts.REWARD_FOR_ARTIFACT;
        }

        Sprite rewardSprite = null;

        switch (reward) {
            case GameData.RewardType.RT_Gold:
                rewardSprite = RewardSprites[0];
                transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());                
                break;
            case GameData.RewardType.RT_Blacksmith:
                rewardSprite = RewardSprites[18];
                transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
                break;
            case GameData.RewardType.RT_PowerUp:
                // Compares the whole rewardInfo with each power-up name; e.g. "Lightning" selects
                // index 6.
                if (rewardInfo == GameData.PowerUpType.Boots.ToString()) {
                    rewardSprite = RewardSprites[4];
                } else if (rewardInfo == GameData.PowerUpType.Fire.ToString()) {
                    rewardSprite = RewardSprites[5];
                } else if (rewardInfo == GameData.PowerUpType.Lightning.ToString()) {
                    rewardSprite = RewardSprites[6];
                } else if (rewardInfo == GameData.PowerUpType.Wind.ToString()) {
                    rewardSprite = RewardSprites[7];
                }
                transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
                break;
            case GameData.RewardType.RT_CraftItem:
                // Only the first word picks the sprite, while the description key uses the whole
                // rewardInfo; e.g. "OilCan" gives index 8 and the key
                // reward_descr_RT_CraftItem_OilCan.
                string[] items = rewardInfo.Split(' ');
                string craftItemName = items[0];
                if (craftItemName == GameData.CraftItemType.OilCan.ToString()) {
                    rewardSprite = RewardSprites[8];
                    transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
                } else if (craftItemName == GameData.CraftItemType.PhoenixFeather.ToString()) {
                    rewardSprite = RewardSprites[1];
                    transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
                } else if (craftItemName == GameData.CraftItemType.Lantern.ToString()) {
                    rewardSprite = RewardSprites[9];
                    transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
                } else if (craftItemName == GameData.CraftItemType.GoldKey.ToString()) {
                    rewardSprite = RewardSprites[2];
                    transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
                }
                break;
            case GameData.RewardType.RT_SlotTocken:
                rewardSprite = RewardSprites[3];
                transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
                break;
            case GameData.RewardType.RT_Artifact:
                rewardSprite = RewardSprites[10];
                transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
                break;
            case GameData.RewardType.RT_Piece:
                // The index is a base for each chip plus the user's upgrade level for it; e.g.
                // stone at level 2 gives 28 + 2 = 30.
                if (rewardInfo == "food") {
                    int upgradeFood = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[(int)GameData.UpgradeChipType.Food];
                    rewardSprite = RewardSprites[22 + upgradeFood];
                } else if (rewardInfo == "wood") {
                    int upgradeWood = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[(int)GameData.UpgradeChipType.Wood];
                    rewardSprite = RewardSprites[25 + upgradeWood];
                } else if (rewardInfo == "stone") {
                    int upgradeStone = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[(int)GameData.UpgradeChipType.Stone];
                    rewardSprite = RewardSprites[28 + upgradeStone];
                } else if (rewardInfo == "powerup") {
                    int upgradePowerUp = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[(int)GameData.UpgradeChipType.Powerup];
                    rewardSprite = RewardSprites[19 + upgradePowerUp];
                }
                string upgradeRewardDescr = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
                upgradeRewardDescr = upgradeRewardDescr.Replace("[horse name]", Singleton<GameManager>.Instance.Settings.User.HorseName);
                transform.Find("RewardDescription").GetComponent<Text>().text = upgradeRewardDescr;
                break;
            case GameData.RewardType.RT_Map:
                rewardSprite = RewardSprites[12];
                transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
                break;
            case GameData.RewardType.RT_Upgrade:
                // Only Morningstar is handled; any other value leaves the description text
                // unchanged.
                if (rewardInfo == GameData.PowerUpType.Morningstar.ToString()) {
                    rewardSprite = RewardSprites[13];
                    transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
                }
                break;
            case GameData.RewardType.RT_Extractor:
                rewardSprite = RewardSprites[14];
                transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
                break;
            case GameData.RewardType.RT_Casino:
                rewardSprite = RewardSprites[15];
                transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
                break;
            case GameData.RewardType.RT_DowsingRod:
                rewardSprite = RewardSprites[16];
                transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
                break;
        }

        // The sprite is assigned without SetNativeSize, so the image's rect is left as it is.
        Image rewardImage = transform.Find("RewardImage").GetComponent<Image>();
        rewardImage.sprite = rewardSprite;
    }

    void Awake() {
        // With a step of 60, the slot in row i and column j sits at (-140 + 60j, -68 - 60i), so
        // the bottom-right slot is at (-80, -128).
        _slotsPos = new Vector3(-140, -68, -0.1f);
        _slotSize = 60;

        _newQuestText = transform.Find("NewQuestText").GetComponent<Text>();

        _requiredSlots = new List<QuestSlot>();

        for (int i = 0; i < 2; ++i) {
            for (int j = 0; j < 2; ++j) {
                // The slot is reparented after it is instantiated and then given its local
                // position, so the grid is placed relative to this window.
                GameObject newSlot = Instantiate(SlotPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                newSlot.transform.parent = this.transform;

                QuestSlot slotScript = newSlot.GetComponent<QuestSlot>();

                Vector3 slotPos = _slotsPos;
                slotPos.y -= i * _slotSize;
                slotPos.x += j * _slotSize;

                newSlot.transform.localPosition = slotPos;
                newSlot.name = "Slot_" + j + " " + i;
                // InitSlot resets the slot's local scale, which reparenting can change, and caches
                // its Icon and Text before Init can refill it.
                slotScript.InitSlot();

                // As the last sibling, the slot is drawn above the window's other children.
                newSlot.transform.SetAsLastSibling();

                _requiredSlots.Add(slotScript);
            }
        }
    }

    void Start() {
        ReInit();
    }

    /// <summary>
    /// ReInit only rewrites this label's text, so once hidden it stays hidden.
    /// </summary>
    public void HideNewQuestText() {
        _newQuestText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rewrites the static labels from Localer and can be called again to refresh them;
    /// RequiredText and RewardText are found by child name on each call.
    /// </summary>
    public void ReInit() {
        _newQuestText.text = Localer.GetText("NewQuest");
        transform.Find("RequiredText").GetComponent<Text>().text = Localer.GetText("Required");
        transform.Find("RewardText").GetComponent<Text>().text = Localer.GetText("Reward");
    }
}
