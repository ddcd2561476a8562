/*
 * Drives the quest layer of the world map: on creation it builds a bubble for every current quest
 * and every newly offered quest, then reacts to map values sent through OnSetValue to queue, add,
 * complete and reward quests. Current-quest bubbles get a sunburst child named "particle" while
 * their quest can be completed, and UpdateQuestStates adds or removes that child as completion
 * changes. After a level win, TryAddNewQuest unlocks quests by level, then offers a promoted quest
 * or an available quest from a character with no quest. Rewards are granted from the quest data
 * once a dialogue ends or a reward event arrives, and map upgrades are forwarded back to the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapQuestsStrategy : IMapStrategy
{
    /// <summary>
    /// Chosen once, when the class is first used, with the int overload of Random.Range, so the
    /// cast value lies in 70 to 111 and stays the same for every artifact reward in the session.
    /// </summary>
    public static GameData.ItemType NextArtifact = (GameData.ItemType)UnityEngine.Random.Range(70, 112);
    
    /// <summary>
    /// Quest ids queued by MVT_NeedAddQuest while a dialogue runs; they are turned into current
    /// quests and cleared when the dialogue ends.
    /// </summary>
    private List<string> _questsToAdd;
    /// <summary>
    /// Id of the completed quest whose reward is still pending; an empty string means nothing is
    /// pending.
    /// </summary>
    private string _questIdForReward;
    /// <summary>
    /// Set when a current-quest bubble opens the quest window, and read and cleared when
    /// MVT_QuestCompleted arrives.
    /// </summary>
    private MapBubble _clickedQuestBubble;
    private ArrowScript _arrowAtQuest;
    /// <summary>
    /// World positions of bubbles that got a sunburst in TryParticleIfCanComplete; one may be
    /// picked at random as a camera target, and the list is then cleared.
    /// </summary>
    private List<Vector3> _canCompleteQuestsPoses;
    /// <summary>
    /// Limits the camera pan toward a completable or new quest to once per OnCreate.
    /// </summary>
    private bool _movedToNewQuest;

    /// <summary>
    /// Cleared by TryParticleIfCanComplete for the first quest, which is why OnCreate builds the
    /// current-quest bubbles before it checks this flag.
    /// </summary>
    private bool _activateMapUI = true;

    /// <summary>
    /// Order matters: current-quest bubbles are built first, because building them may clear
    /// _activateMapUI, and only then is the map UI toggled on if the flag still allows it.
    /// </summary>
    public void OnCreate(MapScript map)
    {
        _questsToAdd = new List<string>();
        _questIdForReward = String.Empty;
        _canCompleteQuestsPoses = new List<Vector3>();
        ShowQuestsPopups(map);
        if (_activateMapUI)
        {
            EventData eventData = new EventData("OnToggleMapUINeededEvent");
            eventData.Data["on"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnToggleMapUINeededEvent(eventData);
        }
        ShowNewQuestsPopups(map);
        _movedToNewQuest = false;
        // Reward events that arrive outside a dialogue go through OnQuestRewardNeeded, which
        // passes an empty string and so always takes the granting branch.
        EventManager.OnQuestRewardNeededEvent += OnQuestRewardNeeded;
    }

    public void OnInit(MapScript map)
    {
    }

    public void Update(MapScript map, float dt)
    {
    }

    /// <summary>
    /// Dispatches map values by type, and the str argument carries a quest id or a dialogue marker
    /// depending on the type.
    /// </summary>
    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        if (type == MapValueType.MVT_DialogsEnded)
        {
            // When a dialogue ends, bubbles are re-enabled first, then queued quests are added,
            // then any pending reward is granted and the sunbursts are refreshed.
            EnableAllBubbles(map);
            TryAddQuestsAfterDialogue(map);
            TryAddRewardAfterDialogue(str, map);
        }
        else if (type == MapValueType.MVT_NeedAddQuest)
        {
            string questId = str;
            _questsToAdd.Add(questId);
        }
        else if (type == MapValueType.MVT_QuestCompleted)
        {
            // The reward is not granted here; it waits in _questIdForReward until the following
            // dialogue ends or a reward event arrives.
            _questIdForReward = str;
            _clickedQuestBubble.HideBubble();
            _clickedQuestBubble = null;
        }
        else if (type == MapValueType.MVT_DialogsStarted)
        {
            DisableAllBubbles(map);
        }
        else if (type == MapValueType.MVT_TryAddNewQuest)
        {
            bool isQuestAdded = TryAddNewQuest(map);
            if (isQuestAdded)
            {
                // A longer delay is used when a quest was added, giving the new bubble time to
                // appear before the map is told the strategy updated.
                map.Invoke("OnQuestsStrategyUpdated", 1f);
            }
            else
            {
                // With no new quest, the camera pans at most once: first to a random completable
                // quest, else to the first new-quest bubble. Either way the map is notified after
                // 0.01 seconds.
                if (!map.WasMoveAfterUpgrade)
                {
                    if (_canCompleteQuestsPoses.Count > 0 && !_movedToNewQuest)
                    {
                        Vector3 randPos = _canCompleteQuestsPoses[UnityEngine.Random.Range(0, _canCompleteQuestsPoses.Count)];
                        // Clearing the list means the random pick happens only once, even if a
                        // later call finds _movedToNewQuest reset.
                        _canCompleteQuestsPoses.Clear();
                        _movedToNewQuest = true;
                        map.SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0, string.Empty, randPos);
                    }
                    else if (map.NewQuestBubbles.Count > 0 && !_movedToNewQuest)
                    {
                        // A dictionary has no index, so the loop reads the first enumerated entry
                        // and breaks at once.
                        foreach (KeyValuePair<string, MapBubble> pair in map.NewQuestBubbles)
                        {
                            _movedToNewQuest = true;
                            Vector3 pos2 = pair.Value.transform.position;
                            map.SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0, string.Empty, pos2);
                            break;
                        }
                    }
                }
                map.Invoke("OnQuestsStrategyUpdated", 0.01f);
            }
        }
        else if (type == MapValueType.MVT_UpdateQuestStates)
        {
            UpdateQuestStates(map);
        }
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
    }

    /// <summary>
    /// Returns true and adds a sunburst behind the bubble only when the quest can be completed now.
    /// With force set the sunburst starts at full size; otherwise it grows from zero scale to full
    /// over one second. The quest "ForgedInTheFire" also gets a tutorial arrow, a map pause,
    /// suppresses the map UI toggle in OnCreate and seeds the player's items.
    /// </summary>
    private bool TryParticleIfCanComplete(MapBubble bubble, string id, bool force, MapScript map)
    {
        bool hasParticle = false;
        
        if (Singleton<GameManager>.Instance.Settings.IsCanCompleteQuest(id))
        {
            // Stored for the camera pan in OnSetValue; positions are only added here, not in
            // UpdateQuestStates.
            _canCompleteQuestsPoses.Add(bubble.transform.position);
            
            GameObject questParticle = GameObject.Instantiate(map.SunburstQuestPrefab);
            questParticle.name = "particle";
            questParticle.transform.SetParent(bubble.transform);
            Vector2 commonPosition = bubble.CommonObj.transform.localPosition;
            questParticle.transform.localPosition = new Vector3(0, commonPosition.y, 0.01f);
            // Placed first among the bubble's children, and named "particle" so UpdateQuestStates
            // can find it by name.
            questParticle.transform.SetAsFirstSibling();
            
            if (!force)
            {
                questParticle.transform.localScale = new Vector3(0, 0, 1);
                
                LeanTween.scale(questParticle.gameObject, new Vector3(1, 1, 1), 1f);
            }
            
            if (id == "ForgedInTheFire")
            {
                ShowArrowAtQuest(bubble.gameObject, map);
                map.SetPauseForFirstQuest();

                _activateMapUI = false;
                
                // Adds the Bomb craft recipe's required items to the quest's own required items,
                // summing shared ids. Example: recipe needs 2 of an item and the quest needs 3 of
                // it plus 1 of another, giving counts of 5 and 1.
                Dictionary<GameData.ItemType, int> craftItemsCount = new Dictionary<GameData.ItemType, int>();
                
                CraftItemData craftData = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[GameData.CraftItemType.Bomb];
                
                for (int i = 0, n = craftData.RequiredItems.Count; i < n; i++)
                {
                    craftItemsCount.Add(craftData.RequiredItems[i].Id, craftData.RequiredItems[i].Count);
                }
                
                QuestData questData = Singleton<GameManager>.Instance.GameData.XMLquestsData["ForgedInTheFire"];
                
                for (int j = 0; j < questData.RequiredItems.Count; j++)
                {
                    if (craftItemsCount.ContainsKey(questData.RequiredItems[j].Id))
                    {
                        craftItemsCount[questData.RequiredItems[j].Id] += questData.RequiredItems[j].Count;
                    }
                    else
                    {
                        craftItemsCount.Add(questData.RequiredItems[j].Id, questData.RequiredItems[j].Count);    
                    }
                }

                // Each summed count is passed to the player once per item type.
                foreach (KeyValuePair<GameData.ItemType, int> item in craftItemsCount)
                {
                    Singleton<GameManager>.Instance.Player.TryAddItemsForBombAndFirstQuest(item.Key, item.Value);
                }
            }
            
            hasParticle = true;
        }
        
        return hasParticle;
    }

    /// <summary>
    /// Reuses the existing arrow when one is already attached, so repeated calls only show it
    /// again.
    /// </summary>
    private void ShowArrowAtQuest(GameObject obj, MapScript map)
    {
        if (_arrowAtQuest == null)
        {
            _arrowAtQuest = Tutor.CreateArrow(false, obj.transform);
            _arrowAtQuest.gameObject.name = "arrow";
                
            _arrowAtQuest.SetFromRightToLeft();
            _arrowAtQuest.transform.localPosition = new Vector3(1.5f, 0, -0.1f);
        }
            
        _arrowAtQuest.ShowArrow();
    }

    /// <summary>
    /// Destruction is delayed 0.6 seconds after HideArrow, and the field is nulled at once so a
    /// later ShowArrowAtQuest builds a fresh arrow.
    /// </summary>
    private void HideArrowAtQuest()
    {
        if (_arrowAtQuest != null)
        {
            _arrowAtQuest.HideArrow();
            GameObject.Destroy(_arrowAtQuest.gameObject, 0.6f);
            _arrowAtQuest = null;
        }
    }
    
    /// <summary>
    /// Creates a bubble for a current quest, registers it under its id and hooks clicks to the
    /// quest window. Dictionary.Add throws if a bubble with that id is already registered.
    /// </summary>
    private void CreateQuestBubble(string id, bool force, MapScript map)
    {
        GameObject bubble = GameObject.Instantiate(map.QuestBubblePrefab, new Vector3(0f, 0f, -5.5f), Quaternion.identity) as GameObject;
        MapBubble mapBubble = bubble.GetComponent<MapBubble>();
        map.QuestBubbles.Add(id, mapBubble);
        mapBubble.InitBubble(id, false, false);
        mapBubble.OnClickBubble += OnQuestBubbleClicked;
        // The sunburst is attached before the bubble is shown, and the force flag decides whether
        // it appears at once or grows in.
        TryParticleIfCanComplete(mapBubble, id, force, map);
        mapBubble.ShowBubbleForce();
    }

    /// <summary>
    /// Creates a bubble for an offered quest, sets its icon from the quest giver's name and returns
    /// it so callers can animate it or pan the camera to it. A duplicate id throws in
    /// Dictionary.Add.
    /// </summary>
    private MapBubble CreateNewQuestBubble(string id, MapScript map)
    {
        GameObject bubble = GameObject.Instantiate(map.NewQuestBubblePrefab, new Vector3(0f, 0f, -5.5f), Quaternion.identity) as GameObject;
        MapBubble mapBubble = bubble.GetComponent<MapBubble>();
        map.NewQuestBubbles.Add(id, mapBubble);
        mapBubble.InitBubble(id, true, true); 
        mapBubble.SetIconByName(Singleton<GameManager>.Instance.GameData.XMLquestsData[id].Giver);
        mapBubble.OnClickBubble += OnNewQuestBubbleClicked;
        mapBubble.ShowBubbleForce();
        return mapBubble;
    }

    private void ShowQuestsPopups(MapScript map)
    {
        for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.CurrentQuests.Count; i++)
        {
            CreateQuestBubble(Singleton<GameManager>.Instance.Settings.User.CurrentQuests[i], true, map);
        }
    }

    private void ShowNewQuestsPopups(MapScript map)
    {
        for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.NewQuests.Count; i++)
        {
            CreateNewQuestBubble(Singleton<GameManager>.Instance.Settings.User.NewQuests[i], map);
        }
    }

    /// <summary>
    /// Removes the offered-quest bubble, disables the current-quest bubbles and sends the id to the
    /// map as MVT_NewQuestBubbleClicked.
    /// </summary>
    private void OnNewQuestBubbleClicked(MapBubble bubble)
    {
        string id = bubble.GetId();
        // The click handler only receives the bubble, so the map is taken from the main camera's
        // component.
        MapScript map = Camera.main.transform.GetComponent<MapScript>();
        if (map.NewQuestBubbles.ContainsKey(id))
        {
            MapBubble newQuestBubble = map.NewQuestBubbles[id];
            newQuestBubble.HideBubble();
            newQuestBubble.OnClickBubble -= OnNewQuestBubbleClicked;
            // Unsubscribed before destruction, and destroyed one second later while HideBubble
            // runs.
            GameObject.Destroy(newQuestBubble.gameObject, 1);
            map.NewQuestBubbles.Remove(id);
        }
        DisableAllBubbles(map);
        map.SetMapValue(MapValueType.MVT_NewQuestBubbleClicked, 0, 0, bubble.GetId(), Vector2.zero);
    }

    /// <summary>
    /// Remembers the bubble so MVT_QuestCompleted can hide it, then asks for the quest window for
    /// this quest id.
    /// </summary>
    private void OnQuestBubbleClicked(MapBubble bubble)
    {
        _clickedQuestBubble = bubble;
        
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.QUEST_WINDOW;
        e.Data["quest"] = bubble.GetId();
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        
        // Clicking the first quest removes the tutorial arrow placed by ShowArrowAtQuest.
        if (bubble.GetId() == "ForgedInTheFire")
        {
            HideArrowAtQuest();
        }
    }

    public void DisableAllBubbles(MapScript map)
    {
        foreach (KeyValuePair<string, MapBubble> pair in map.QuestBubbles)
        {
            pair.Value.Disable();
        }
    }

    public void EnableAllBubbles(MapScript map)
    {
        foreach (KeyValuePair<string, MapBubble> pair in map.QuestBubbles)
        {
            pair.Value.Enable();
        }
    }

    /// <summary>
    /// Moves each queued quest from the new list to the current list and shows its bubble one
    /// second later with a sound and a short particle burst. The queue is emptied afterward.
    /// </summary>
    public void TryAddQuestsAfterDialogue(MapScript map)
    {
        for (int i = 0; i < _questsToAdd.Count; i++)
        {
            string questId = _questsToAdd[i];
            // Removed from NewQuests before AddQuest, so the id does not appear in both lists.
            Singleton<GameManager>.Instance.Settings.User.NewQuests.Remove(questId);
            Singleton<GameManager>.Instance.Settings.User.AddQuest(questId);
            CreateQuestBubble(questId, false, map);
            MapBubble lastCreated = map.QuestBubbles[questId];
            // The bubble was shown by CreateQuestBubble, so it is hidden at once and shown with
            // animation in the delayed call.
            lastCreated.HideBubbleForce();
            LeanTween.delayedCall(lastCreated.gameObject, 1f, delegate
            {
                MusicManager.playSound("get_new_quest");
                lastCreated.ShowBubble();
                GameObject particle = GameObject.Instantiate(map.AddQuestPopupParticlePrefab, lastCreated.transform.position - new Vector3(0f, 0f, 1f), Quaternion.identity) as GameObject;
                particle.name = "questparticle";
                // The burst is destroyed after twice its ParticleSystem duration.
                GameObject.Destroy(particle, particle.GetComponent<ParticleSystem>().duration * 2f);
            });
        }
        // Cleared after the loop, not during it, so the index-based loop sees every queued id.
        _questsToAdd.Clear();
    }

    /// <summary>
    /// Uses the main camera's map component, since the event supplies no map.
    /// </summary>
    private void OnQuestRewardNeeded(EventData e)
    {
        TryAddRewardAfterDialogue(String.Empty, Camera.main.transform.GetComponent<MapScript>());
    }

    /// <summary>
    /// Grants the pending reward unless str is "no_after_quest_dialog", in which case the
    /// after-quest window opens and the method returns with the reward still pending and without
    /// refreshing sunbursts. Granting removes the quest's required items, applies the reward type,
    /// unlocks map upgrades and clears the pending id.
    /// </summary>
    private void TryAddRewardAfterDialogue(string str, MapScript map)
    {
        if (_questIdForReward != string.Empty)
        {
            if (str == "no_after_quest_dialog")
            {
                EventData e = new EventData("OnOpenFormNeededEvent");
                e.Data["form"] = UIConsts.FORM_ID.AFTERQUEST_WINDOW;
                e.Data["quest"] = _questIdForReward;
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
                return;
            }
            else
            {
                Singleton<GameManager>.Instance.Settings.RemoveItemsForQuest(_questIdForReward);
                GameData.RewardType type = Singleton<GameManager>.Instance.GameData.XMLquestsData[_questIdForReward].Reward;
                string rewardInfo = Singleton<GameManager>.Instance.GameData.XMLquestsData[_questIdForReward].RewardInfo;
                string upgrade = Singleton<GameManager>.Instance.GameData.XMLquestsData[_questIdForReward].MapUpgrade;
                
                // An artifact reward becomes a gold reward once every artifact is collected, with
                // the amount taken from Consts.REWARD_FOR_ARTIFACT, which the gold branch parses
                // as an int.
                if (type == GameData.RewardType.RT_Artifact)
                {
                    if (Singleton<GameManager>.Instance.Settings.IsAllArtifactsCollected())
                    {
                        type = GameData.RewardType.RT_Gold;
                        rewardInfo = Consts.REWARD_FOR_ARTIFACT;
                    }
                }
                switch (type)
                {
                    case GameData.RewardType.RT_Gold:
                        // The gold amount is parsed from rewardInfo and logged through the
                        // analytics wrapper, and the map's UpdateGold runs 1.5 seconds later;
                        // int.Parse throws on non-numeric text.
                        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Gold.ToString(), int.Parse(rewardInfo), "QuestReward", ItemSlotUIController.ShopRewardType.Gold.ToString());
                        map.Invoke("UpdateGold", 1.5f);
                        break;
                    case GameData.RewardType.RT_Blacksmith:
                        map.NeedUnlockBlacksmith = true;
                        break;
                    case GameData.RewardType.RT_PowerUp:
                        if (rewardInfo == "Boots")
                        {
                            Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Boots] = 0;
                        }
                        else if (rewardInfo == "Fire")
                        {
                            Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Fire] = 0;
                        }
                        else if (rewardInfo == "Lightning")
                        {
                            Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Lightning] = 0;
                        }
                        else if (rewardInfo == "Wind")
                        {
                            Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Tornado] = 0;
                        }
                        break;
                    case GameData.RewardType.RT_CraftItem:
                        // rewardInfo is a space-separated name plus an optional count, e.g.
                        // "GoldKey 2" gives 2 gold chest keys. OilCan and Lantern ignore any count
                        // and give one, and unmatched names give nothing.
                        var splittedRewardInfo = rewardInfo.Split(new string[] { " " }, StringSplitOptions.None);
                        string firstRewardInfoParam = splittedRewardInfo[0];
                        if (firstRewardInfoParam == "OilCan")
                        {
                            Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.OilCan, 1);
                        }
                        else if (firstRewardInfoParam == "PhoenixFeather")
                        {
                            // PhoenixFeather and GoldKey need a second token; without one,
                            // indexing the split array throws.
                            int featherCount = (int.Parse(splittedRewardInfo[1]));
                            Singleton<GameManager>.Instance.Settings.User.Feathers += featherCount;
                            MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Pheather.ToString(), featherCount, "QuestReward", GameData.ShopItemType.PhoenixFeather.ToString());
                        }
                        else if (firstRewardInfoParam == "Lantern")
                        {
                            Singleton<GameManager>.Instance.Settings.User.Lantern += 1;
                        }
                        else if (firstRewardInfoParam == "GoldKey")
                        {
                            int goldChestKeysCount = int.Parse(splittedRewardInfo[1]);
                            Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key, goldChestKeysCount);
                            MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Key.ToString(), goldChestKeysCount, "QuestReward", GameData.ShopItemType.GoldChestKey.ToString());
                        }
                        break;
                    case GameData.RewardType.RT_SlotTocken:
                        Singleton<GameManager>.Instance.Settings.User.SlotTokens += int.Parse(rewardInfo);
                        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Token.ToString(), int.Parse(rewardInfo), "QuestReward", GameData.ShopItemType.SlotToken.ToString());
                        break;
                    case GameData.RewardType.RT_Artifact:
                        Singleton<GameManager>.Instance.Settings.User.AddArtefactItem(NextArtifact, 1);
                        break;
                    case GameData.RewardType.RT_Piece:
                        // Each piece name raises one fixed ChipUpgrades slot, food 0 through
                        // shield 4, and any other text changes nothing.
                        if (rewardInfo == "food")
                        {
                            Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[0]++;
                        }
                        else if (rewardInfo == "wood")
                        {
                            Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[1]++;
                        }
                        else if (rewardInfo == "stone")
                        {
                            Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[2]++;
                        }
                        else if (rewardInfo == "powerup")
                        {
                            Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[3]++;
                        }
                        else if (rewardInfo == "shield")
                        {
                            Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[4]++;
                        }
                        break;
                    case GameData.RewardType.RT_Map:
                        break;
                    case GameData.RewardType.RT_Upgrade:
                        if (rewardInfo == "Morningstar")
                        {
                            Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Lightning]++;
                        }
                        break;
                    case GameData.RewardType.RT_Extractor:
                        Singleton<GameManager>.Instance.Player.Extractor = true;
                        break;
                    case GameData.RewardType.RT_Casino:
                        break;
                    case GameData.RewardType.RT_DowsingRod:
                        Singleton<GameManager>.Instance.Settings.User.DowsingRod = true;
                        break;
                        
                }
                // MapUpgrade may list several ids separated by spaces, e.g. "a b" sends two
                // MVT_UnlockUpgrade values, one per id in order.
                if (upgrade != string.Empty)
                {
                    var splittedUpgrade = upgrade.Split(new string[] { " " }, StringSplitOptions.None);
                    for (int i = 0; i < splittedUpgrade.Length; i++ )
                    {
                        map.SetMapValue(MapValueType.MVT_UnlockUpgrade, 0, 0, splittedUpgrade[i], Vector2.zero);
                    }
                    upgrade = string.Empty;
                }
                // Clearing the id here stops the same reward from being granted again on a later
                // call.
                _questIdForReward = String.Empty;
            }
        }
        // Runs for both a granted and an absent reward, after items were removed, so sunbursts
        // match the new inventory.
        UpdateQuestStates(map);
    }

    /// <summary>
    /// Adds a growing sunburst to current-quest bubbles that can now be completed and shrinks and
    /// removes it from those that no longer can. Bubbles that are null or whose quest is no longer
    /// current are skipped.
    /// </summary>
    private void UpdateQuestStates(MapScript map)
    {
        foreach (KeyValuePair<string, MapBubble> pair in map.QuestBubbles)
        {
            MapBubble bubble = pair.Value;
            if (bubble != null)
            {
                if (!Singleton<GameManager>.Instance.Settings.User.CurrentQuests.Contains(bubble.GetId()))
                {
                    continue;
                }
                // The sunburst child is found by its name "particle"; a missing child means the
                // bubble has none yet.
                Transform t = bubble.transform.Find("particle");
                if (t == null)
                {
                    if (Singleton<GameManager>.Instance.Settings.IsCanCompleteQuest(bubble.GetId()))
                    {
                        GameObject questParticle = GameObject.Instantiate(map.SunburstQuestPrefab);
                        questParticle.name = "particle";
                        questParticle.transform.SetParent(bubble.transform);
                        Vector2 commonPosition = bubble.CommonObj.transform.localPosition;
                        questParticle.transform.localPosition = new Vector3(0, commonPosition.y, 0.01f);
                        questParticle.transform.SetAsFirstSibling();
                        questParticle.transform.localScale = new Vector3(0, 0, 1);

                        LeanTween.scale(questParticle.gameObject, new Vector3(1, 1, 1), 1f);
                    }
                }
                else
                {
                    if (!Singleton<GameManager>.Instance.Settings.IsCanCompleteQuest(bubble.GetId()))
                    {
                        GameObject particle = t.gameObject;
                        // Renamed before the delayed destroy so a Find during the 0.8 seconds does
                        // not see it, letting a new sunburst be added if the quest becomes
                        // completable again.
                        particle.name = "-";
                        LeanTween.scale(particle, new Vector3(0, 0, 0), 0.5f);
                        GameObject.Destroy(particle, 0.8f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlocks locked quests whose After level is reached: promoted quests move to the promoted
    /// list, others are unlocked in place. Quests with After of zero or less are never unlocked
    /// here.
    /// </summary>
    private void TryUnlockQuests()
    {
        int userLevel = Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber;
        // Walks backward because RemoveAt shifts later entries, which would skip one in a forward
        // loop.
        for (int i = Singleton<GameManager>.Instance.Settings.User.AvailableQuests.Count - 1; i >= 0; i--)
        {
            if (Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Locked)
            {
                string questId = Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Id;
                QuestData qd = Singleton<GameManager>.Instance.GameData.XMLquestsData[questId];
                if (qd.After > 0 && userLevel >= qd.After)
                {
                    if (qd.Promoted)
                    {
                        Singleton<GameManager>.Instance.Settings.User.AvailableQuests.RemoveAt(i);
                        Singleton<GameManager>.Instance.Settings.User.AddPromotedQuest(questId);
                    }
                    else
                    {
                        Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Locked = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only acts once per level win, guarded by LastLevelWinTrigger. Returns true when an offered
    /// quest was added, taking a promoted quest first, else the first unlocked available quest
    /// whose giver has no current or new quest.
    /// </summary>
    private bool TryAddNewQuest(MapScript map)
    {
        if (Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger)
        {
            // For level 7 with tutorials on and tutorial "19" not yet shown, it returns early
            // without clearing the win trigger, so the same win is handled again on a later call.
            if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == int.Parse("7") && Singleton<GameManager>.Instance.Settings.User.Tutorials &&
                !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("19"))
            {
                return false;
            }
            Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = false;

                // A positive counter grows by one per level win and unlocks
                // "BringingHomeTheBeacon" on reaching 5; e.g. starting at 1, the fourth win makes
                // it 5. The negative value stored afterward keeps the > 0 check from counting
                // again.
                int beaconCounter = Singleton<GameManager>.Instance.Settings.User.BringingHomeTheBeaconCounter;
                if (beaconCounter > 0)
                {
                    beaconCounter++;
                    if (beaconCounter == 5)
                    {
                        Singleton<GameManager>.Instance.Settings.User.UnlockQuest("BringingHomeTheBeacon");
                        Singleton<GameManager>.Instance.Settings.User.BringingHomeTheBeaconCounter = -666;

                    }
                    else
                    {
                        Singleton<GameManager>.Instance.Settings.User.BringingHomeTheBeaconCounter = beaconCounter;
                    }
                }
        
            // Runs before choosing a quest, so quests unlocked by this win can be offered right
            // away.
            TryUnlockQuests();

            string newQuestId = string.Empty;
            if (GetAvailableQuestFromPromotedQuests(ref newQuestId))
            {
                AddNewQuest(newQuestId, map);
                return true;
            }
            
            // Counts quests per character across current and new quests; characters with a count
            // of zero can receive a quest. E.g. characters A and B with A giving a current quest
            // leaves only B.
            Dictionary<string, int> charactersCountQuests = new Dictionary<string, int>();
            for (int i = 0; i < Singleton<GameManager>.Instance.GameData.CharactersNames.Count; i++)
            {
                charactersCountQuests[Singleton<GameManager>.Instance.GameData.CharactersNames[i]] = 0;
            }
            for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.CurrentQuests.Count; i++)
            {
                string id = Singleton<GameManager>.Instance.Settings.User.CurrentQuests[i];
                string giver = Singleton<GameManager>.Instance.GameData.XMLquestsData[id].Giver;
                // Every giver must be in CharactersNames; otherwise the indexer throws
                // KeyNotFoundException.
                charactersCountQuests[giver]++;
            }
            for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.NewQuests.Count; i++)
            {
                string id = Singleton<GameManager>.Instance.Settings.User.NewQuests[i];
                string giver = Singleton<GameManager>.Instance.GameData.XMLquestsData[id].Giver;
                charactersCountQuests[giver]++;
            }

            List<string> availableCharacters = new List<string>();
            foreach (KeyValuePair<string, int> currentCharacterQuestsCount in charactersCountQuests)
            {
                if (currentCharacterQuestsCount.Value == 0)
                {
                    availableCharacters.Add(currentCharacterQuestsCount.Key);
                }
            }
            // When every character already has a quest, nothing is offered even if unlocked quests
            // wait.
            if (availableCharacters.Count == 0)
            {
                return false;
            }

            if (GetAvailableQuest(availableCharacters, ref newQuestId))
            {
                AddNewQuest(newQuestId, map);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Records the quest as new, shows its bubble with animation after forcing it hidden, and pans
    /// the camera to it.
    /// </summary>
    private void AddNewQuest(string questChosed, MapScript map)
    {
        Singleton<GameManager>.Instance.Settings.User.AddNewQuest(questChosed);
        MapBubble lastCreated = CreateNewQuestBubble(questChosed, map);
        lastCreated.HideBubbleForce();
        lastCreated.ShowBubble();
        Vector3 pos = lastCreated.transform.position;
        map.SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0, string.Empty, pos);
    }

    /// <summary>
    /// Takes the oldest promoted quest from the front of the list and removes it, so each is
    /// offered once.
    /// </summary>
    private bool GetAvailableQuestFromPromotedQuests(ref string questChosed)
    {
        if (Singleton<GameManager>.Instance.Settings.User.PromotedQuests.Count > 0)
        {
            string chosedQuest = Singleton<GameManager>.Instance.Settings.User.PromotedQuests[0];
            questChosed = chosedQuest;
            Singleton<GameManager>.Instance.Settings.User.PromotedQuests.RemoveAt(0);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the first unlocked available quest in list order whose giver is a free character and
    /// removes it from the available list; locked quests and busy givers are skipped.
    /// </summary>
    private bool GetAvailableQuest(List<string> availableCharacters, ref string questChosed)
    {
        for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.AvailableQuests.Count; i++)
        {
            if (!Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Locked)
            {
                string questId = Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Id;
                string giver = Singleton<GameManager>.Instance.GameData.XMLquestsData[questId].Giver;
                for (int j = 0; j < availableCharacters.Count; j++)
                {
                    if (availableCharacters[j] == giver)
                    {
                        questChosed = questId;
                        // Removal inside the loop is safe because the method returns right after
                        // it.
                        Singleton<GameManager>.Instance.Settings.User.AvailableQuests.RemoveAt(i);
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
