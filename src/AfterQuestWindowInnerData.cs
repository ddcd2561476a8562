/*
 * Fills the card shown after a reward. It takes a reward type and its info string, picks a sprite
 * from RewardSprites by fixed index and builds localization keys from the enum name. It then
 * writes the description and name texts, and for gold it also credits the user. Both Init
 * overloads end in InitBase, which first swaps an artifact reward for gold once every artifact is
 * collected. The Set...Type methods choose which icon and caption pair is shown, and they must run
 * before InitBase because the gold branch reads SlotMachineIcon's active state to decide how the
 * gold is credited.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AfterQuestWindowInnerData : MonoBehaviour {

    /// <summary>
    /// The reward branches below index this list directly, so its order in the inspector is fixed.
    /// The highest fixed index is 41 (the stone resource), so it needs at least 42 entries, and
    /// more if chip upgrade levels push the RT_Piece indices higher.
    /// </summary>
    public List<Sprite> RewardSprites;

    /// <summary>
    /// After any Set...Type call exactly one icon and caption pair is active, and InitBase reads
    /// SlotMachineIcon's state when crediting gold.
    /// </summary>
    public GameObject QuestIcon;
    public GameObject BlacksmithIcon;

    public GameObject QuestCaption;
    public GameObject BlacksmithCaption;

    public GameObject SlotMachineIcon;
    public GameObject SlotMachineCaption;

    /// <summary>
    /// The texts and the image are found by child name on every call, so the prefab must keep
    /// children named BonusDescriptionText, BonusNameText and RewardImage. Each branch reads
    /// rewardInfo in its own way: an integer for gold and commendations, or "Name" or "Name Count"
    /// split on one space for power-ups, craft items and resources, e.g. "Fire 3".
    /// </summary>
    public void InitBase(GameData.RewardType reward, string rewardInfo) {
        Text description = transform.Find("BonusDescriptionText").GetComponent<Text>();
        Text bonusName = transform.Find("BonusNameText").GetComponent<Text>();

        // Once every artifact is owned, an artifact reward becomes gold with
        // Consts.REWARD_FOR_ARTIFACT as the amount, so that constant has to parse as an integer in
        // the gold branch.
        if (reward == GameData.RewardType.RT_Artifact && Singleton<GameManager>.Instance.Settings.IsAllArtifactsCollected()) {
            reward = GameData.RewardType.RT_Gold;
            rewardInfo = Consts.REWARD_FOR_ARTIFACT;
        }

        Sprite rewardSprite = null;

        switch (reward) {
            case GameData.RewardType.RT_Gold:
                // Gold is credited here, not just shown, and it is credited on every call, so
                // running InitBase twice for one reward pays it twice. On a slot-machine card the
                // credit goes through AddGold, and on any other card through
                // AddGoldWithoutMessage.
                if (SlotMachineIcon.activeSelf) {
                    Singleton<GameManager>.Instance.Settings.User.AddGold(int.Parse(rewardInfo));
                } else {
                    Singleton<GameManager>.Instance.Settings.User.AddGoldWithoutMessage(int.Parse(rewardInfo));
                }
                rewardSprite = RewardSprites[0];
                // Keys are built from the enum name, e.g. reward_descr_RT_Gold and
                // reward_name_RT_Gold_plural.
                description.text = Localer.GetText("reward_descr_" + reward.ToString());                
                int quantity = int.Parse(rewardInfo);
                // A count above one is written before the plural name, e.g. "25" shows "25 "
                // followed by the plural text. A count of one or less shows only the singular
                // name, with no number.
                if (quantity > 1) {
                    bonusName.text = quantity.ToString() + " " + Localer.GetText("reward_name_" + reward.ToString() + "_plural");
                } else {
                    bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_singular");
                }
                break;
            case GameData.RewardType.RT_Blacksmith:
                rewardSprite = RewardSprites[19];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_Live:
                rewardSprite = RewardSprites[29];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_PowerUp:
                // rewardInfo is "Name" or "Name Count". For example, "Fire 3" selects index 5 and
                // the key reward_descr_RT_PowerUp_Fire, and it shows "3" before the text of
                // reward_name_RT_PowerUp_Fire_plural.
                string[] powerup = rewardInfo.Split(' ');
                string powerupName = powerup[0];
                // The Morningstar description has a {0} slot, filled with the user's Morningstar
                // upgrade level plus 3, so level 2 shows 5.
                if (powerupName == "Morningstar") {
                    rewardSprite = RewardSprites[23];
                    string descr = Localer.GetText("reward_descr_" + reward.ToString() + "_" + powerupName);
                    description.text = descr.Replace("{0}", (Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3).ToString());
                } else {
                    if (powerupName == "Boots") {
                        rewardSprite = RewardSprites[4];
                    } else if (powerupName == "Fire") {
                        rewardSprite = RewardSprites[5];
                    } else if (powerupName == "Lightning") {
                        rewardSprite = RewardSprites[6];
                    } else if (powerupName == "Wind" || powerupName == "Tornado") {
                        rewardSprite = RewardSprites[7];
                    } else if (powerupName == "Bomb") {
                        rewardSprite = RewardSprites[22];
                    }
                    description.text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + powerupName);
                }
                // Without a count part, the plain name key is used, with no singular or plural
                // suffix.
                if (powerup.Length > 1) {
                    int powerupCount = int.Parse(powerup[1]);
                    if (powerupCount > 1) {
                        bonusName.text = powerupCount.ToString() + "  " + Localer.GetText("reward_name_" + reward.ToString() + "_" + powerupName + "_plural");
                    } else {
                        bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_" + powerupName + "_singular");
                    }
                } else {
                    bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_" + powerupName);
                }
                break;
            case GameData.RewardType.RT_CraftItem:
                // Uses the same "Name Count" format as power-ups. Only the sprite lookup compares
                // against CraftItemType names, while the text keys use the name as given; e.g.
                // "GoldKey 2" gives index 2 and the key reward_name_RT_CraftItem_GoldKey_plural.
                string[] items = rewardInfo.Split(' ');
                string craftItemName = items[0];
                if (craftItemName == GameData.CraftItemType.OilCan.ToString()) {
                    rewardSprite = RewardSprites[8];
                } else if (craftItemName == GameData.CraftItemType.PhoenixFeather.ToString()) {
                    rewardSprite = RewardSprites[1];
                } else if (craftItemName == GameData.CraftItemType.Lantern.ToString()) {
                    rewardSprite = RewardSprites[9];
                } else if (craftItemName == GameData.CraftItemType.GoldKey.ToString()) {
                    rewardSprite = RewardSprites[2];
                } else if (craftItemName == GameData.CraftItemType.SilverKey.ToString()) {
                    rewardSprite = RewardSprites[28];
                }
                description.text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + craftItemName);
                if (items.Length > 1) {
                    int itemCount = int.Parse(items[1]);
                    if (itemCount > 1) {
                        bonusName.text = itemCount.ToString() + "  " + Localer.GetText("reward_name_" + reward.ToString() + "_" + craftItemName + "_plural");
                    } else {
                        bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_" + craftItemName + "_singular");
                    }
                } else {
                    // With no count part, rewardInfo contains no space, so it equals craftItemName
                    // here.
                    bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_" + rewardInfo);
                }
                break;
            case GameData.RewardType.RT_SlotTocken:
                rewardSprite = RewardSprites[3];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                // The token count is shown as written, without parsing, before the name.
                bonusName.text = rewardInfo + " " + Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_RoyalCommendation:
                rewardSprite = RewardSprites[25];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                // Follows the same singular and plural rule as gold, but no commendations are
                // credited here.
                int commQty = int.Parse(rewardInfo);
                if (commQty > 1) {
                    bonusName.text = commQty.ToString() + " " + Localer.GetText("reward_name_" + reward.ToString() + "_plural");
                } else {
                    bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_singular");
                }
                break;
            case GameData.RewardType.RT_Artifact:
                // This sprite comes from the items atlas, named after
                // MapQuestsStrategy.NextArtifact plus ".png", rather than from RewardSprites, so
                // it shows whatever NextArtifact holds when this runs.
                rewardSprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", MapQuestsStrategy.NextArtifact.ToString() + ".png");
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_Resource:
                // Resource names are lower case; e.g. "wood 10" gives index 40 and the key
                // reward_name_RT_Resource_wood_plural.
                string[] res = rewardInfo.Split(' ');
                string resourceName = res[0];
                if (resourceName == "food") {
                    rewardSprite = RewardSprites[39];
                } else if (resourceName == "wood") {
                    rewardSprite = RewardSprites[40];
                } else if (resourceName == "stone") {
                    rewardSprite = RewardSprites[41];
                }
                description.text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + resourceName);
                if (res.Length > 1) {
                    int resourceCount = int.Parse(res[1]);
                    if (resourceCount > 1) {
                        bonusName.text = resourceCount.ToString() + "  " + Localer.GetText("reward_name_" + reward.ToString() + "_" + resourceName + "_plural");
                    } else {
                        bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_" + resourceName + "_singular");
                    }
                } else {
                    bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_" + resourceName);
                }
                break;
            case GameData.RewardType.RT_Piece:
                // The sprite index is a base for each chip plus the user's upgrade level for that
                // chip; e.g. wood at level 1 gives 33 + 1 = 34.
                if (rewardInfo == "food") {
                    int upgradeFood = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[(int)GameData.UpgradeChipType.Food];
                    rewardSprite = RewardSprites[30 + upgradeFood];
                } else if (rewardInfo == "wood") {
                    int upgradeWood = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[(int)GameData.UpgradeChipType.Wood];
                    rewardSprite = RewardSprites[33 + upgradeWood];
                } else if (rewardInfo == "stone") {
                    int upgradeStone = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[(int)GameData.UpgradeChipType.Stone];
                    rewardSprite = RewardSprites[36 + upgradeStone];
                } else if (rewardInfo == "powerup") {
                    int upgradePowerUp = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[(int)GameData.UpgradeChipType.Powerup];
                    rewardSprite = RewardSprites[19 + upgradePowerUp];
                }
                string upgradeRewardDescr = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
                // The localized text may contain the literal [horse name], which is replaced with
                // the user's horse name.
                upgradeRewardDescr = upgradeRewardDescr.Replace("[horse name]", Singleton<GameManager>.Instance.Settings.User.HorseName);
                description.text = upgradeRewardDescr;
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_" + rewardInfo);
                break;
            case GameData.RewardType.RT_Map:
                rewardSprite = RewardSprites[12];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_Upgrade:
                // Only a Morningstar upgrade sets a sprite and texts; any other rewardInfo leaves
                // both texts as they were.
                if (rewardInfo == GameData.PowerUpType.Morningstar.ToString()) {
                    rewardSprite = RewardSprites[13];
                    description.text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
                    bonusName.text = Localer.GetText("reward_name_" + reward.ToString() + "_" + rewardInfo);
                }
                break;
            case GameData.RewardType.RT_Extractor:
                rewardSprite = RewardSprites[14];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_Casino:
                rewardSprite = RewardSprites[15];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_DowsingRod:
                rewardSprite = RewardSprites[16];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_Bomb:
                rewardSprite = RewardSprites[22];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            // Uses the same {0} rule as the Morningstar power-up: the upgrade level plus 3.
            case GameData.RewardType.RT_Morningstar:
                rewardSprite = RewardSprites[23];
                string description1 = Localer.GetText("reward_descr_" + reward.ToString());
                description.text = description1.Replace("{0}", (Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3).ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_MorningstarUpgrade:
                rewardSprite = RewardSprites[24];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            // This shares index 25 with RT_RoyalCommendation.
            case GameData.RewardType.RT_ShieldGamePiece2:
                rewardSprite = RewardSprites[25];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_ShieldGamePiece3:
                rewardSprite = RewardSprites[26];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
            case GameData.RewardType.RT_ShieldGamePiece4:
                rewardSprite = RewardSprites[27];
                description.text = Localer.GetText("reward_descr_" + reward.ToString());
                bonusName.text = Localer.GetText("reward_name_" + reward.ToString());
                break;
        }

        // SetNativeSize sizes the image to its sprite, and any width over 120 is then clamped to
        // 120 while the native height is kept, so a 160×90 sprite ends at 120×90.
        Image rewardImage = transform.Find("RewardImage").GetComponent<Image>();
        rewardImage.sprite = rewardSprite;
        rewardImage.SetNativeSize();
        if (rewardImage.sprite != null && rewardImage.sprite.rect.width > 120) {
            rewardImage.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 120);
        }
    }

    /// <summary>
    /// Reads the reward type and info from the quest's XML data, so the quest key must exist in
    /// XMLquestsData.
    /// </summary>
    public void Init(string quest) {
        QuestData questData = Singleton<GameManager>.Instance.GameData.XMLquestsData[quest];

        GameData.RewardType reward = questData.Reward;
        string rewardInfo = questData.RewardInfo;
        InitBase(reward, rewardInfo);
    }

    /// <summary>
    /// Maps a crafted item to its reward type with an empty rewardInfo. Any type not listed stays
    /// RT_Artifact, which shows the next-artifact sprite, or becomes the gold reward once every
    /// artifact is collected.
    /// </summary>
    public void Init(GameData.CraftItemType craftedType) {
        GameData.RewardType reward = GameData.RewardType.RT_Artifact;
        string rewardInfo = string.Empty;

        if (craftedType == GameData.CraftItemType.Bomb) {
            reward = GameData.RewardType.RT_Bomb;
        } else if (craftedType == GameData.CraftItemType.Morningstar) {
            reward = GameData.RewardType.RT_Morningstar;
        } else if (craftedType == GameData.CraftItemType.MorningstarUpgrade) {
            reward = GameData.RewardType.RT_MorningstarUpgrade;
        } else if (craftedType == GameData.CraftItemType.ShieldGamePiece2) {
            reward = GameData.RewardType.RT_ShieldGamePiece2;
        } else if (craftedType == GameData.CraftItemType.ShieldGamePiece3) {
            reward = GameData.RewardType.RT_ShieldGamePiece3;
        } else if (craftedType == GameData.CraftItemType.ShieldGamePiece4) {
            reward = GameData.RewardType.RT_ShieldGamePiece4;
        }
        InitBase(reward, rewardInfo);
    }

    public void ReInit() {

    }

    /// <summary>
    /// Shows the blacksmith pair and hides the others, so a gold reward shown afterwards is
    /// credited without a message.
    /// </summary>
    public void SetBlacksmithType() {
        QuestIcon.SetActive(false);
        BlacksmithIcon.SetActive(true);

        QuestCaption.SetActive(false);
        BlacksmithCaption.SetActive(true);

        SlotMachineIcon.SetActive(false);
        SlotMachineCaption.SetActive(false);
    }
    public void SetQuestType() {
        QuestIcon.SetActive(true);
        BlacksmithIcon.SetActive(false);

        QuestCaption.SetActive(true);
        BlacksmithCaption.SetActive(false);

        SlotMachineIcon.SetActive(false);
        SlotMachineCaption.SetActive(false);
    }

    /// <summary>
    /// This is the only mode in which InitBase credits gold through AddGold.
    /// </summary>
    public void SetSlotMachineType() {
        QuestIcon.SetActive(false);
        BlacksmithIcon.SetActive(false);

        QuestCaption.SetActive(false);
        BlacksmithCaption.SetActive(false);

        SlotMachineIcon.SetActive(true);
        SlotMachineCaption.SetActive(true);
    }
}
