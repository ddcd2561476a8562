/*
 * Builds one row of a collection screen. For a set's data it lays out one slot per required item
 * plus a reward slot, and fills them from the player's held counts and claimed state. It fades the
 * row and its detached captions in and out, and on completion plays a per-slot effect, grants the
 * reward and flies an icon upward and away. InitSet must run first, since it stores the data and
 * creates the slot lists every other method reads. CompleteAnimation schedules CreateEffect once
 * per slot through Invoke, sharing the _slotNumber counter, then ShowCheckMark, which calls
 * AddRewardForSet and ShowCollectedAnimaion, ending in ContinueFly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ArtefactSetData {
    public int Priority;
    public string Id;
    public GameData.RewardType Reward;
    public string RewardInfo;
    public List<GameData.ItemType> RequiredItems = new List<GameData.ItemType>();
}

[System.Serializable]
public class ArtifactSetData {
    public string Id;
    public GameData.RewardType Reward;
    public string RewardInfo;
    public List<GameData.ItemType> RequiredItems = new List<GameData.ItemType>();
}

public class ArtefactSet : MonoBehaviour {

    public GameObject ArtefactRequiredSlotPrefab;
    public GameObject ArtefactRewardSlotPrefab;

    /// <summary>
    /// Horizontal span shared out among the slots of a row; InitSet derives the per-slot step from
    /// it.
    /// </summary>
    const float ALL_SLOTS_WIDTH = 620;
    /// <summary>
    /// Vertical step both between sets on a page and between rows of five slots inside one set.
    /// </summary>
    const float SLOTS_DY = 150;
    const float REWARD_SLOT_X = 652;
    const int START_POS_X = -310;
    const int START_POS_Y = 100;
    /// <summary>
    /// Duration of a full 0-to-1 fade; partial fades in Show and Hide use a proportional share of
    /// it.
    /// </summary>
    const float SHOW_HIDE_SPEED = 0.2f;

    public List<Image> SilhouetteImages;
    public List<Image> ItemImages;

    /// <summary>
    /// Filled in InitSet with the same components as RequiredSlots; Refill and the completion
    /// effects index it by the position of the required item.
    /// </summary>
    public List<ArtifactsRequireddSlot> Slots { get; set; }

    ArtefactSetData _data;

    /// <summary>
    /// Refill reads fixed indexes: 0 gold, 1 feather, 2 key, 3 slot token, so at least four entries
    /// are needed.
    /// </summary>
    public List<Sprite> RewardSprites;

    /// <summary>
    /// Index of the slot the next CreateEffect call animates; reset to 0 by CompleteAnimation.
    /// </summary>
    int _slotNumber;

    /// <summary>
    /// Loaded in Start and instantiated as the caption of the flying reward icon.
    /// </summary>
    private GameObject _itemNamePrefab;

    /// <summary>
    /// Picked by icon name in addTreasureImage for the flying reward icon.
    /// </summary>
    public Sprite GoldBarReward;
    public Sprite OilCanReward;
    public Sprite PhoenifFeatherReward;
    public Sprite LanternReward;
    public Sprite GoldKeyReward;
    public Sprite SlotTokenReward;
    public Sprite TradeTicketReward;

    /// <summary>
    /// Its Text shows the localized set name. After MoveTextName it no longer sits under this
    /// object, so visibility changes must reach it directly.
    /// </summary>
    public CanvasGroup NameTextGroup;

    ArtifactsRewardSlot RewardSlot;
    List<ArtifactsRequireddSlot> RequiredSlots;

    /// <summary>
    /// pageNumber only decides visibility: any page other than 0 starts fully inactive.
    /// onPageNumber is the row index on the page, so row 2 sits at y = 100 - 2 * 150 = -200. Every
    /// required item needs an entry in both sprite dictionaries, or the dictionary lookup throws.
    /// </summary>
    public void InitSet(int pageNumber, int onPageNumber, ArtefactSetData data, Dictionary<GameData.ItemType, Sprite> SilhouettesSprites, Dictionary<GameData.ItemType, Sprite> ItemsSprites) {
        RequiredSlots = new List<ArtifactsRequireddSlot>();
        _data = data;

        gameObject.name = data.Id;

        Slots = new List<ArtifactsRequireddSlot>();

        transform.localPosition = new Vector3(START_POS_X,
                                              START_POS_Y - onPageNumber * SLOTS_DY,
                                              -0.1f);

        // Step between slots: five items give 620 / 5 = 124. Ten items would give 62, so that case
        // is doubled back to 124, keeping two rows of five at the same spacing.
        float dx = ALL_SLOTS_WIDTH / _data.RequiredItems.Count;
        if (_data.RequiredItems.Count == 10) {
            dx *= 2;
        }
        for (int i = 0; i < _data.RequiredItems.Count; i++) {
            var s = (GameObject.Instantiate(ArtefactRequiredSlotPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject).transform;
            s.SetParent(transform, false);
            s.SetAsLastSibling();
            // Five slots per row: item i = 7 lands in column 2, row 1, at x = 2 * dx and y = -150.
            s.localPosition = new Vector3((i % 5) * dx, -(i / 5) * SLOTS_DY, -0.1f);

            ArtifactsRequireddSlot art = s.GetComponent<ArtifactsRequireddSlot>();
            Slots.Add(art);

            Image sil = art.SilhouetteImage;
            Image item = art.ItemImage;

            sil.sprite = SilhouettesSprites[_data.RequiredItems[i]];
            sil.SetNativeSize();

            item.sprite = ItemsSprites[_data.RequiredItems[i]];
            item.SetNativeSize();

            // Same component as art, kept in the second list that the visibility and caption
            // methods walk.
            var reqSlot = s.GetComponent<ArtifactsRequireddSlot>();
            RequiredSlots.Add(reqSlot);

            // The slot's popup text id is the item type's enum name.
            reqSlot.PopupTrigger.SetTextId(_data.RequiredItems[i].ToString());

        }
        var r = (GameObject.Instantiate(ArtefactRewardSlotPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject).transform;
        r.SetParent(transform, false);
        r.SetAsLastSibling();

        // Integer division centres the reward slot: ten items give 10 / 5 / 2 = 1, so y = -1 * 150
        // / 2 = -75, midway between two rows; up to nine items give 0.
        r.localPosition = new Vector3(REWARD_SLOT_X, -(_data.RequiredItems.Count / 5 / 2) * SLOTS_DY / 2, -0.1f);

        RewardSlot = r.GetComponent<ArtifactsRewardSlot>();

        // Sets the localized name; counts and reward state are not filled here but by Refill.
        ReInit();

        // Captions and slots are switched off one by one too, so they stay hidden even after
        // MoveTextName has moved captions out from under this object.
        if (pageNumber != 0) {
            gameObject.SetActive(false);

            NameTextGroup.gameObject.SetActive(false);

            RewardSlot.gameObject.SetActive(false);
            for(int i = 0; i < RequiredSlots.Count; i++) {
                RequiredSlots[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reparents the name caption (keeping its world position) and each slot's caption to the
    /// parent, last in order so they draw above sibling sets. From then on their visibility is not
    /// inherited, which is why Show, Hide and the forced variants toggle them individually.
    /// </summary>
    public void MoveTextName() {
        NameTextGroup.transform.SetParent(transform.parent, true);
        NameTextGroup.transform.SetAsLastSibling();

        RewardSlot.MoveText();

        for (int i = 0; i < RequiredSlots.Count; i++) {
            RequiredSlots[i].MoveText();
        }
    }

    /// <summary>
    /// Reflects current holdings and claim state; needs InitSet first. ArtefactSetsProgress is
    /// indexed by Id, so a set missing from progress throws.
    /// </summary>
    public void Refill() {
        for (int i = 0; i < _data.RequiredItems.Count; i++) {
            ArtifactsRequireddSlot slot = Slots[i];
            Image image = slot.ItemImage;
            Image silhouette = slot.CountBackImage;
            Text text = slot.CountText;
            Image gift = slot.GiftImage;

            int count = Singleton<GameManager>.Instance.Settings.User.GetArtefactItemsCount(_data.RequiredItems[i]);
            // Held count 0 hides the item image and badge; 1 shows the item without a badge; 2 or
            // more shows the badge with the number and a gift icon only while the login check
            // passes.
            if (count < 2) {
                silhouette.color = new Color(1, 1, 1, 0);

                text.text = string.Empty;

                gift.gameObject.SetActive(false);
            }
            else {
                silhouette.color = new Color(1, 1, 1, 1);

                text.text = count.ToString();

                gift.gameObject.SetActive(Singleton<GameManager>.Instance.Facebook.IsLoggedIn());

            }
            if (count == 0) {
                image.color = new Color(1, 1, 1, 0);
            }
            else {
                image.color = new Color(1, 1, 1, 1);
            }


        }

        var rewardSlot = RewardSlot.GetComponent<ArtifactsRewardSlot>();
        Text rew = rewardSlot.Text;
        Image rewImage = rewardSlot.RewardImage;
        Image check = rewardSlot.CheckmarkImage;

        // A claimed set swaps the reward icon and text for a full-size checkmark.
        if (Singleton<GameManager>.Instance.Settings.User.ArtefactSetsProgress[_data.Id]) {
            rewImage.color = new Color(1, 1, 1, 0);
            check.transform.localScale = new Vector3(1, 1, 1);
            rew.text = string.Empty;
        }
        else {
            rewImage.color = new Color(1, 1, 1, 1);
            check.transform.localScale = new Vector3(0, 0, 0);

            string rewInfo = _data.RewardInfo;
            rew.text = rewInfo;

            GameData.RewardType rewType = _data.Reward;
            Sprite sprite = null;

            // Gold keeps RewardInfo as its text. A craft reward such as "GoldKey 3" shows only the
            // count "3" with sprite 2. Craft words other than PhoenixFeather and GoldKey keep the
            // full text and leave the sprite null.
            switch (rewType) {
                case GameData.RewardType.RT_Gold:
                    sprite = RewardSprites[0];
                    break;
                case GameData.RewardType.RT_CraftItem:
                    var parts = rewInfo.Split(' ');
                    string type = parts[0];
                    switch (type) {
                        case "PhoenixFeather":
                            rew.text = parts[1].ToString();
                            sprite = RewardSprites[1];
                            break;
                        case "GoldKey":
                            rew.text = parts[1].ToString();
                            sprite = RewardSprites[2];
                            break;
                    }
                    break;
                case GameData.RewardType.RT_SlotTocken:
                    sprite = RewardSprites[3];


                    break;
                default:
                    break;
            }

            // Unmatched reward types assign null, clearing the image's sprite.
            rewImage.sprite = sprite;
        }

    }

    /// <summary>
    /// Reactivates everything first, because Hide deactivates the row and its detached captions
    /// when it completes.
    /// </summary>
    public void Show() {
        gameObject.SetActive(true);

        NameTextGroup.gameObject.SetActive(true);

        RewardSlot.gameObject.SetActive(true);
        for (int i = 0; i < RequiredSlots.Count; i++) {
            RequiredSlots[i].gameObject.SetActive(true);
        }

        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

        // Cancelling first stops an unfinished Hide, so its completion can no longer deactivate
        // the row after this fade starts.
        LeanTween.cancel(gameObject);
        // Duration shrinks with the distance left: from alpha 0.5 the fade takes 0.2 * 0.5 = 0.1
        // s.
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1, SHOW_HIDE_SPEED * (1 - gameObject.GetComponent<CanvasGroup>().alpha))
                                                                                            .setOnUpdate((float val) => {
                                                                                                gameObject.GetComponent<CanvasGroup>().alpha = val;

                                                                                                // The detached captions get the same alpha, since
                                                                                                // they no longer inherit the row's CanvasGroup.
                                                                                                NameTextGroup.alpha = val;

                                                                                                RewardSlot.TextGroup.alpha = val;
                                                                                                for (int i = 0; i < RequiredSlots.Count; i++) {
                                                                                                    RequiredSlots[i].TextGroup.alpha = val;
                                                                                                }
                                                                                            });

    }

    /// <summary>
    /// Instantly transparent and non-interactive, but unlike Hide it leaves every object active.
    /// </summary>
    public void HideForce() {
        LeanTween.cancel(gameObject);

        gameObject.GetComponent<CanvasGroup>().alpha = 0;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

        NameTextGroup.alpha = 0;

        RewardSlot.TextGroup.alpha = 0;
        for (int i = 0; i < RequiredSlots.Count; i++) {
            RequiredSlots[i].TextGroup.alpha = 0;
        }
    }

    /// <summary>
    /// Input is blocked at once, before the fade. The duration is proportional to the current
    /// alpha, and everything is deactivated only when the fade completes.
    /// </summary>
    public void Hide() {
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0, SHOW_HIDE_SPEED * gameObject.GetComponent<CanvasGroup>().alpha)
                                                                                            .setOnUpdate((float val) => {
                                                                                                gameObject.GetComponent<CanvasGroup>().alpha = val;

                                                                                                NameTextGroup.alpha = val;

                                                                                                RewardSlot.TextGroup.alpha = val;
                                                                                                for (int i = 0; i < RequiredSlots.Count; i++) {
                                                                                                    RequiredSlots[i].TextGroup.alpha = val;
                                                                                                }
                                                                                            })
                                                                                            .setOnComplete(() => {
                                                                                                gameObject.SetActive(false);

                                                                                                NameTextGroup.gameObject.SetActive(false);

                                                                                                RewardSlot.gameObject.SetActive(false);
                                                                                                for (int i = 0; i < RequiredSlots.Count; i++) {
                                                                                                    RequiredSlots[i].gameObject.SetActive(false);
                                                                                                }

                                                                                            });

    }

    /// <summary>
    /// Immediate counterpart of Show: cancels any fade, activates everything and sets full opacity
    /// at once.
    /// </summary>
    public void ShowForce() {
        LeanTween.cancel(gameObject);

        gameObject.SetActive(true);

        NameTextGroup.gameObject.SetActive(true);

        RewardSlot.gameObject.SetActive(true);


        gameObject.GetComponent<CanvasGroup>().alpha = 1;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

        NameTextGroup.alpha = 1;

        RewardSlot.TextGroup.alpha = 1;
        for (int i = 0; i < RequiredSlots.Count; i++) {
            RequiredSlots[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < RequiredSlots.Count; i++) {
            RequiredSlots[i].TextGroup.alpha = 1;
        }
    }

    public string GetArtifactSetName() {
        return _data.Id;
    }


    /// <summary>
    /// True only when the set is unclaimed and the player holds at least one of every required
    /// item. An unclaimed set with no required items returns true.
    /// </summary>
    public bool IsCanCompleteArtifactSet() {

        if (Singleton<GameManager>.Instance.Settings.User.ArtefactSetsProgress[_data.Id]) {
            return false;
        }

        for (int i = 0; i < _data.RequiredItems.Count; i++) {
            if(Singleton<GameManager>.Instance.Settings.User.GetArtefactItemsCount(_data.RequiredItems[i]) <= 0) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Staggers effects at 0.25 s per slot and shows the checkmark after the last one: four slots
    /// fire at 0, 0.25, 0.5 and 0.75 s, and the checkmark at 4 * 0.25 + 0.25 = 1.25 s.
    /// </summary>
    public void CompleteAnimation() {
        float timeToWait = Slots.Count * 0.25f + 0.25f;
        _slotNumber = 0;
        for (int i = 0; i < Slots.Count; i++) {
            Invoke("CreateEffect", i * 0.25f);
        }

        Invoke("ShowCheckMark", timeToWait);
    }

    private void CreateEffect() {

        // The particle effect is parented to the current slot, drawn first so it sits behind the
        // slot's images, and destroyed after 3.5 s.
        GameObject particles = (GameObject)Instantiate(Resources.Load("Prefabs/UI/artefacts_window/ArtefactCompleteEffect"));
        particles.transform.parent = Slots[_slotNumber].transform;
        particles.transform.localPosition = new Vector3(0, 0, -0.1f);
        particles.transform.SetAsFirstSibling();

        Destroy(particles, 3.5f);


        var slotScale = Slots[_slotNumber].transform.localScale;
        slotScale.x *= 1.15f;
        slotScale.y *= 1.15f;
        // The slot grows by 15% and back, with the ping-pong loop counted twice.
        LeanTween.scale(Slots[_slotNumber].gameObject, slotScale, 0.3f).setLoopPingPong().setLoopCount(2);


        // Advances to the next slot; the calls scheduled by CompleteAnimation fire in time order,
        // so each one hits its own slot.
        _slotNumber++;

    }

    /// <summary>
    /// Fades out the reward icon and text, pops the checkmark to full scale, grants the reward,
    /// then plays the checkmark's particles, which are kept after they finish.
    /// </summary>
    private void ShowCheckMark() {
        Text rewardText = RewardSlot.Text;
        Image rewardImage = RewardSlot.RewardImage;
        rewardImage.CrossFadeAlpha(0, 0.5f, false);

        var ch = RewardSlot.CheckmarkImage.transform;
        ch.localScale = new Vector3(1, 1, 1);


        rewardText.CrossFadeAlpha(0, 0.5f, false);
        AddRewardForSet();


        MaskedParticles mp = ch.GetComponent<MaskedParticles>();
        mp.DestroyOnComplete = false;
        mp.PlayTime = 1;

        mp.Init();
        mp.Play();
    }

    /// <summary>
    /// Marks the set claimed before anything else, so Refill and IsCanCompleteArtifactSet see it at
    /// once. count stays 1 and iconName stays "---" for unmatched types, and the flying icon then
    /// has no sprite.
    /// </summary>
    private void AddRewardForSet() {
        Singleton<GameManager>.Instance.Settings.User.ArtefactSetsProgress[_data.Id] = true;
        int count = 1;
        string iconName = "---";
        switch (_data.Reward) {
            case GameData.RewardType.RT_Gold:
                // Gold RewardInfo is a bare number, and int.Parse throws if it is not. The gold is
                // credited only after the fly time plus 2.5 s, while every other reward is
                // credited immediately.
                count = int.Parse(_data.RewardInfo);
                LeanTween.delayedCall(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + 2.5f, () => {
                    AddGoldBar(count);
                });
                iconName = "Gold";
                break;

            case GameData.RewardType.RT_CraftItem:
                // Craft RewardInfo is a type word, optionally followed by a space and a count,
                // e.g. "PhoenixFeather 5"; OilCan and Lantern ignore any count and add one.
                var parts = _data.RewardInfo.Split(' ');
                string type = parts[0];
                switch (type) {
                    case "OilCan":
                        Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.OilCan, 1);
                        iconName = "OilCan";
                        break;
                    case "PhoenixFeather":
                        count = int.Parse(parts[1]);

                        Singleton<GameManager>.Instance.Settings.User.Feathers += count;

                        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Pheather.ToString(), count, "ArtefactSet", GameData.ShopItemType.PhoenixFeather.ToString());

                        iconName = "PhoenixFeather";
                        break;
                    case "Lantern":
                        Singleton<GameManager>.Instance.Settings.User.Lantern++;
                        iconName = "CI_Lantern";
                        break;
                    case "GoldKey":
                        count = int.Parse(parts[1]);
                        Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key, count);
                        iconName = "gold_treasure_chest_key";

                        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Key.ToString(), count, "ArtefactSet", GameData.ShopItemType.GoldChestKey.ToString());


                        break;
                }
                break;

            case GameData.RewardType.RT_SlotTocken:

                // Slot token RewardInfo is a bare number.
                count = int.Parse(_data.RewardInfo.ToString());
                Singleton<GameManager>.Instance.Settings.User.SlotTokens += count;
                iconName = "SlotToken";

                MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Token.ToString(), count, "ArtefactSet", GameData.ShopItemType.SlotToken.ToString());

                break;
            default:
                break;
        }

        // Starts the flying icon for every reward type, with the parsed count used for its
        // caption.
        ShowCollectedAnimaion(count, iconName);
    }


    /// <summary>
    /// Credits the gold, records the resource, and raises the gold-changed event so listeners can
    /// refresh their totals.
    /// </summary>
    private void AddGoldBar(int count) {
        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Gold.ToString(), count, "ArtefactSet", ItemSlotUIController.ShopRewardType.Gold.ToString());
        Singleton<GameManager>.Instance.Settings.User.AddGold(count);
        {
            var evData = new EventData("OnGoldCountChangedEvent");
            Singleton<GameManager>.Instance.EventManager.CallOnGoldCountChangedEvent(evData);
        }
    }

    /// <summary>
    /// Creates an invisible holder at the reward slot's position carrying a caption and the icon.
    /// It fades the holder in over 0.5 s and fades the caption out after 2 s, raises the holder by
    /// MIN_ITEM_POSITION_TO_FLY over COLLECT_ANIMATION_TIME, and then hands it to ContinueFly.
    /// </summary>
    private void ShowCollectedAnimaion(int count, string iconName) {

        bool haveLeftIcon = true;

        var item = new GameObject();
        item.name = "FloatingIcon";
        item.transform.parent = transform;



        var itemTransform = item.AddComponent<RectTransform>();
        itemTransform.pivot = new Vector2(0.5f, 0.5f);
        itemTransform.anchorMin = new Vector2(0.5f, 0.5f);
        itemTransform.anchorMax = new Vector2(0.5f, 0.5f);
        itemTransform.sizeDelta = new Vector2(0, 0);

        Vector3 itemStartLocalPos = RewardSlot.transform.localPosition;
        itemTransform.anchoredPosition3D = itemStartLocalPos;
        itemTransform.transform.localScale = Vector3.one;

        var itemGroup = item.AddComponent<CanvasGroup>();
        itemGroup.alpha = 0;
        itemGroup.blocksRaycasts = false;

        var itemName = GameObject.Instantiate(_itemNamePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        itemName.transform.SetParent(item.transform, false);

        string captionText = Localer.GetText(iconName);

        // Counts above one use the plural key with the number in front, e.g. "3 " plus the text
        // for "PhoenixFeather_plural"; a count of 1 uses the singular key.
        if (count > 1) {
            captionText = string.Format("{0} {1}", count, Localer.GetText(iconName + "_plural"));
        }

        // The caption prefab must have a child named "Text" carrying a Text component.
        itemName.transform.Find("Text").GetComponent<Text>().text = captionText;


        LeanTween.value(itemName, 1.0f, 0.0f, 0.5f).setDelay(2.0f).setOnUpdate((float val) => { itemName.GetComponent<CanvasGroup>().alpha = val; });

        GameObject icon = addTreasureImage(Vector3.zero, iconName);
        icon.transform.SetParent(item.transform, false);

        Vector3 itemFinalPoint = itemStartLocalPos + new Vector3(0.0f, Match3MainMenuWindowUIController.MIN_ITEM_POSITION_TO_FLY, 0.0f);

        LeanTween.value(item, 0, 1, 0.5f).setOnUpdate((float val) => { itemGroup.alpha = val; });

        if (haveLeftIcon) {

            LeanTween.moveLocalY(item, itemFinalPoint.y, Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME).setOnComplete(() => {
                ContinueFly(item, iconName == "Gold");
            });
        }
        else {

            LeanTween.moveLocalY(item, item.transform.localPosition.y, Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME).setOnComplete(() => {
                ContinueFly(item, iconName == "Gold");
            });
        }
    }

    /// <summary>
    /// Cancels the rise and tweens the holder's world position to a fixed target, with a different
    /// x for gold; on the map scene both coordinates are scaled by the same factor. Once the fly
    /// time has passed it fades out and shrinks to zero, then detaches and is destroyed one second
    /// later.
    /// </summary>
    private void ContinueFly(GameObject item, bool isGold) {
        LeanTween.cancel(item);

        Vector3 rewardsEndPosition = new Vector3(4.64f, 3.47f, 0.0f);
        if (isGold) {
            rewardsEndPosition = new Vector3(2.3f, 3.47f, 0.0f);
        }

        if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP) {
            rewardsEndPosition.x *= 1.62907f;
            rewardsEndPosition.y *= 1.62907f;
        }

        CanvasGroup cg = item.GetComponent<CanvasGroup>();

        LeanTween.value(item, item.transform.position, rewardsEndPosition, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(LeanTweenType.easeInOutCubic)
                                                                                                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                                                                                                .setOnUpdate((Vector3 val) => { item.transform.position = val; }, null);
        LeanTween.value(item, 1, 0, 0.5f).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                                                                            .setOnUpdate((float val) => { cg.alpha = val; });

        LeanTween.scale(item, Vector3.zero, 0.55f).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnComplete(() => {
            item.transform.SetParent(null);
            LeanTween.cancel(item);
            GameObject.Destroy(item, 1.0f);
        });
    }

    /// <summary>
    /// Picks the sprite by the same icon names AddRewardForSet produces; any other name leaves the
    /// sprite null. The size starts at zero and SetNativeSize then sizes the image to the sprite.
    /// </summary>
    private GameObject addTreasureImage(Vector3 pos, string iconName = "Gold") {
        var result = new GameObject();
        result.name = "_iconTreasure";
        CanvasGroup cg = result.AddComponent<CanvasGroup>();
        cg.blocksRaycasts = false;
        result.transform.parent = gameObject.transform;

        RectTransform resultTransform = result.AddComponent<RectTransform>();
        Image resultImage = result.AddComponent<Image>();

        if (iconName == "Gold") {
            resultImage.sprite = GoldBarReward;
        }
        if (iconName == "OilCan") {
            resultImage.sprite = OilCanReward;
        }
        if (iconName == "PhoenixFeather") {
            resultImage.sprite = PhoenifFeatherReward;
        }
        if (iconName == "CI_Lantern") {
            resultImage.sprite = LanternReward;
        }
        if (iconName =="gold_treasure_chest_key") {
            resultImage.sprite = GoldKeyReward;
        }

        if (iconName == "SlotToken") {
            resultImage.sprite = SlotTokenReward;
        }

        if (iconName == "TradeTicket") {
            resultImage.sprite = TradeTicketReward;
        }

        resultTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        resultTransform.pivot = new Vector2(0.5f, 0.5f); ;
        resultTransform.anchorMin = new Vector2(0.5f, 0.5f);
        resultTransform.anchorMax = new Vector2(0.5f, 0.5f);
        resultTransform.sizeDelta = new Vector2(0, 0);

        // Applied after the centred anchors and pivot, so pos is measured from the parent's
        // centre.
        resultTransform.anchoredPosition3D = pos;

        resultImage.SetNativeSize();
        resultImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        return result;
    }

    // Use this for initialization
    private void Start() {
        // Loaded once here; ShowCollectedAnimaion depends on it being set.
        _itemNamePrefab = Resources.Load("Prefabs/Match3/Board/Effects/CollectingItemCaption", typeof(GameObject)) as GameObject;
    }

    /// <summary>
    /// Uses the set Id as the localization key for the displayed name.
    /// </summary>
    public void ReInit() {
        NameTextGroup.GetComponent<Text>().text = Localer.GetText(_data.Id);
    }

}
