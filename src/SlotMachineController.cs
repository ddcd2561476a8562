/*
 * Runs the slot machine screen: the token count and spin button state, a spin across three reels,
 * the reward chosen from where the reels stop, and links to daily rewards, the shop and an
 * ad-funded free spin. A spin starts with SpinKnobDown (spends a token) or SpinKnobDownForce
 * (spends none), then goes through WaitAnkPickUpKnobe to StartTween, which picks a stop index for
 * each reel. Each reel calls OnStopSpin, and GetRewards runs only once no reel still turns.
 * GetRewards picks the reward, updates the user data it touches and starts ShowRewardPopup.
 * Closing the popup clears isPlay, and OnRewardReceived restores the buttons. isPlay blocks new
 * spins and navigation while a spin or popup is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SlotMachineController : MonoBehaviour
{
    /// <summary>
    /// Values 0 to 4 match the reel stop indices; on a match, Seven is replaced by a random one of
    /// the other four.
    /// </summary>
    enum icons
    {
        GoldBar,
        PhoenixFeather,
        RoyalCommendation,
        PowerUps,
        Seven
    }

    public GameObject[] Slots;
    public GameObject knobeUp;
    public Sprite knobeUpN, knobeUpH;
    public GameObject knobeDown, token;

    public Button btnDailyRewards;
    public Sprite btnDailyRewardN;
    public Sprite btnDailyRewardH;
    public Image imgExclamation;

    public GameObject noMatch;

    [HideInInspector]
    public bool isPlay = false;

    /// <summary>
    /// The stop index chosen for each reel in StartTween, read by GetRewards after all reels stop.
    /// </summary>
    int[] winPositions = new int[3];
    /// <summary>
    /// How many reels landed on each index, rebuilt on every GetRewards call.
    /// </summary>
    Dictionary<int, int> iconsCount = new Dictionary<int, int>();

    UserData _user;

    public AfterQuestPopup AAfterQuestPopup { get; set; }
    Coroutine _blinkDailyReward;
    Coroutine _blinkKnobeUp;
    /// <summary>
    /// While false and tokens remain, the spin knob blinks to prompt the first spin.
    /// </summary>
    bool isFirstSpinMade;

    public AudioSource spinningSound;
    
    /// <summary>
    /// Set when a life is granted, so that ShowRewardPopup raises the lives-changed event and plays
    /// the heart effect once.
    /// </summary>
    bool _livesAdded;
    GameObject _heartDockPlusPopupPrefab;
    /// <summary>
    /// Built in GetRewards for resource rewards, sent by UpdateResourceBar when the popup shows,
    /// then cleared.
    /// </summary>
    EventData _resourcesEventData;

    void Awake()
    {
        // Cached here because OnEnable, which Unity runs before Start, already reads the user.
        _user = GameManager.Instance.Settings.User;
        isFirstSpinMade = _user.IsTutorialShowed("24");
    }

    void Start()
    {
        isFirstSpinMade = _user.IsTutorialShowed("24");
        // The popup is created once, parented here and hidden at once, then reused for every
        // reward.
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Quests/AfterQuestPopup"));
        _heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;

        go.transform.parent = this.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        AAfterQuestPopup = go.GetComponent<AfterQuestPopup>();
        AAfterQuestPopup.HidePopupForce();
    }

    void OnEnable()
    {
        ShowTokenAmount();

        if(!_user.IsAllDailyRewardsCollected())
        {
            // The daily reward button blinks only after tutorial "24" has been shown, while the
            // exclamation mark shows whenever rewards remain uncollected.
            if(_blinkDailyReward == null && _user.IsTutorialShowed("24"))
            {
                _blinkDailyReward = StartCoroutine(BlibkDailyRewardButton());
            }
            imgExclamation.enabled = true;
        }
        else
        {
            StopDailyRewardBlink();
            imgExclamation.enabled = false;
        }
    }

    void OnDisable()
    {
        StopDailyRewardBlink();
        StopSpinBlink();
    }

    void ShowTokenAmount()
    {
        // The label is found by name on each call; its parent's Button is enabled only when no
        // tokens remain.
        Text y = (GameObject.Find("TokenCount").transform).GetComponent<Text>();

        // Stopping first means a repeat call starts at most one blink coroutine and never loses
        // track of a running one.
        StopSpinBlink();

        float txtAlpha = 1f;
        float delay = 0f;
        
        if (_user.SlotTokens > 0)
        {
            if (!isFirstSpinMade)
            {
                _blinkKnobeUp = StartCoroutine (BlinkSpinButton ());
            }

            y.text = _user.SlotTokens.ToString();
            y.transform.parent.GetComponent<Button>().interactable = false;
            knobeUp.GetComponent<Button>().interactable = true;
        }
        else
        {
            // With no tokens the spin labels fade to 0.1 alpha after 2 s; with tokens they return
            // to full alpha within 0.3 s.
            txtAlpha = 0.1f;
            delay = 2f;
            y.text = Localer.GetText("SM_BuyMore");
            y.transform.parent.GetComponent<Button>().interactable = true;
            knobeUp.GetComponent<Button>().interactable = false;
        }

        LeanTween.textAlpha(knobeUp.transform.FindChild("txtSpin").GetComponent<RectTransform>(), txtAlpha, 0.3f ).setDelay(delay);
        LeanTween.textAlpha(knobeDown.transform.FindChild("txtSpin").GetComponent<RectTransform>(), txtAlpha, 0.3f ).setDelay(delay);
    }

    IEnumerator BlibkDailyRewardButton()
    {
        int count = 0;
        // Alternates every 0.5 s, even counts showing the normal sprite and odd counts the
        // highlighted one, until StopDailyRewardBlink stops it.
        while(count < int.MaxValue)
        {
            if(count % 2 != 0)
            {
                btnDailyRewards.image.sprite = btnDailyRewardH;
            }
            else
            {
                btnDailyRewards.image.sprite = btnDailyRewardN;
            }

            yield return new WaitForSeconds(0.5f);
            count++;
        }
    }

    void StopDailyRewardBlink()
    {
        // Clearing the handle lets OnEnable start a fresh blink later, and resetting the sprite
        // keeps it from staying highlighted.
        if(_blinkDailyReward != null)
        {
            StopCoroutine(_blinkDailyReward);
            _blinkDailyReward = null;
        }

        btnDailyRewards.image.sprite = btnDailyRewardN;
    }

    IEnumerator BlinkSpinButton()
    {
        int count = 0;
        // Same 0.5 s alternation as the daily reward blink, applied to the spin knob until
        // StopSpinBlink.
        while(count < int.MaxValue)
        {
            if(count % 2 != 0)
            {
                knobeUp.GetComponent<Button>().image.sprite = knobeUpH;
            }
            else
            {
                knobeUp.GetComponent<Button>().image.sprite = knobeUpN;
            }

            yield return new WaitForSeconds(0.5f);
            count++;
        }
    }

    void StopSpinBlink()
    {
        if(_blinkKnobeUp != null)
        {
            StopCoroutine(_blinkKnobeUp);
            _blinkKnobeUp = null;
        }

        // Resets to the normal sprite so the knob never stays highlighted after blinking stops.
        knobeUp.GetComponent<Button>().image.sprite = knobeUpN;
    }

    public void StartTween()
    {
        spinningSound.volume = _user.SoundVolume;
        spinningSound.Play();

        for(int i = 0; i < Slots.Length; i++)
        {
            SlotController sc = Slots[i].GetComponent<SlotController>();

            // Reel 1 copies reel 0 with a 40% chance, otherwise it picks uniformly from 0 to 4, so
            // reels 0 and 1 match with 0.4 + 0.6 × 0.2 = 0.52 chance.
            if (i == 1)
            {
                winPositions[i] = Random.Range(0f, 1f) < 0.4f ? winPositions[i - 1] : Random.Range(0, 5);
            
            }
            else
            winPositions[i] = Random.Range(0, 5);
            // The stop index is set before StartTween, which ignores the call if that reel is
            // already spinning.
            sc.winPosition = winPositions[i];            
            sc.StartTween();
        }
    }

    IEnumerator ShowRewardPopup(GameData.RewardType rewardType, string rewardInfo)
    {
        // Waits 2.4 s so the reel glow or no-match flashing, both 2.4 s tweens, finishes before
        // the popup appears.
        yield return new WaitForSeconds(2.4f);

        if(_livesAdded)
        {
            GameManager.Instance.EventManager.CallOnLivesCountChangedEvent(null);
            PlayPopupAddEffect();
            _livesAdded = false;
        }

        UpdateResourceBar();
        GameManager.Instance.EventManager.CallOnNeedUpdateBlacksmithBubbleEvent(null);

        // Moving it to the last sibling draws the popup above the other children.
        AAfterQuestPopup.transform.SetAsLastSibling();
        AAfterQuestPopup.SetSlotMachineType();

        AAfterQuestPopup.ShowAfterQuestPopup(rewardType, rewardInfo);
        // Subscribed each time the popup shows and removed in OnClosePopup, so each spin's close
        // is handled once.
        AAfterQuestPopup.onHide += OnClosePopup;
    }

    void PlayPopupAddEffect()
    {
        MusicManager.playSound("rewarding_chime_2");
        var heartDockPlusPopup = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // The heart effect goes under the HeartDock found by absolute path, offset by -45, -10.
        heartDockPlusPopup.transform.SetParent(transform.root.Find("/UICanvas/map_main_menu/HeartDock"), false);
        heartDockPlusPopup.transform.localPosition = new Vector3(-45f, -10f, 0f);
        heartDockPlusPopup.GetComponent<HeartDockPlusPopup>().StartAnimation();
        heartDockPlusPopup.transform.SetAsLastSibling();
    }
    
    void OnClosePopup()
    {
        // Unsubscribes first so later popups do not call this again; OnRewardReceived then runs by
        // name 0.1 s later.
        AAfterQuestPopup.onHide -= OnClosePopup;
        isPlay = false;
        Invoke("OnRewardReceived", 0.1f);
    }

    IEnumerator PlaySound3Times()
    {
        // Three chimes 0.8 s apart, spanning about the 2.4 s of flashing.
        for(int i = 0; i < 3; i++)
        {
            MusicManager.playSound("rewarding chime 33");
            yield return new WaitForSeconds(0.8f);
        }
    }

    /// <summary>
    /// Flashes the matching reels: all three, or the first matching pair found in the order 0-1,
    /// 0-2, 1-2. If nothing matches, it shows noMatch instead. It then counts the icons and
    /// branches on how many distinct indices there are: three gives a random consolation reward,
    /// one gives three of a kind, and two gives a pair.
    /// </summary>
    void GetRewards()
    {
        if(winPositions[0] == winPositions[1] && winPositions[0] == winPositions[2])
        {
            Slots[0].GetComponent<SlotController>().Blink();
            Slots[1].GetComponent<SlotController>().Blink();
            Slots[2].GetComponent<SlotController>().Blink();
        }
        else if(winPositions[0] == winPositions[1])
        {
            Slots[0].GetComponent<SlotController>().Blink();
            Slots[1].GetComponent<SlotController>().Blink();
        }
        else if(winPositions[0] == winPositions[2])
        {
            Slots[0].GetComponent<SlotController>().Blink();
            Slots[2].GetComponent<SlotController>().Blink();
        }
        else if(winPositions[1] == winPositions[2])
        {
            Slots[1].GetComponent<SlotController>().Blink();
            Slots[2].GetComponent<SlotController>().Blink();
        }
        else
        {
            noMatch.SetActive(true);
            CanvasRenderer txtL2 = noMatch.transform.FindChild("Container/txtLine2").GetComponent<CanvasRenderer>();
            CanvasRenderer txtL2Outline = noMatch.transform.FindChild("Container/txtLine2Outline").GetComponent<CanvasRenderer>();
            // Uses the same 7 to 1 tween as Blink: an even whole part gives full alpha and an odd
            // one 0.4, and below 2 the alpha is forced to full so the text ends solid before
            // noMatch hides.
            LeanTween.value(gameObject,7,1, 2.4f).setOnUpdate(
                (float val)=>
                    {
                        if((int)val % 2 == 0)
                        {
                            txtL2.SetAlpha(1.0f);
                            txtL2Outline.SetAlpha(1.0f);
                        }
                        else
                        {
                            txtL2.SetAlpha(0.4f);
                            txtL2Outline.SetAlpha(0.4f);
                        }
        
                        if(val < 2)
                        {
                            txtL2.SetAlpha(1.0f);
                            txtL2Outline.SetAlpha(1.0f);
                        }
                    }).setOnComplete(()=> { noMatch.SetActive(false); });
        }

        StartCoroutine(PlaySound3Times());

        iconsCount.Clear();

        // For example, winPositions {1, 1, 3} gives iconsCount {1: 2, 3: 1}: two keys, so the pair
        // branch rewards index 1, PhoenixFeather.
        for(int i = 0; i < winPositions.Length; i++)
        {
            if(iconsCount.ContainsKey(winPositions[i]))
            {
                iconsCount[winPositions[i]]++;
            }
            else
            {
                iconsCount.Add(winPositions[i], 1);
            }
        }

        List<int> itemKeys = new List<int>(iconsCount.Keys);

        if(itemKeys.Count == 3)
        {
            int rewardType = Random.Range(0, 4);

            // At 5 or more lives the life reward (case 3) is left out of the draw.
            if(_user.Lives >= Consts.MAX_LIVES_COUNT)
            {
                rewardType = Random.Range(0, 3);
            }

            switch(rewardType)
            {
                case 0:
                    {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, "2"));
                        break;
                    }
                case 1:
                    {
                        int resourceValue = 0;

                        // 0 is food, 1 is wood and 2 is stone, each +50; the event carries the
                        // type index and the new total, not the 50.
                        int resourceType = Random.Range(0, 3);
                        if(resourceType == 0)
                        {
                            _user.Resources[ResourceType.Food] += 50;
                            resourceValue = (int)_user.Resources[ResourceType.Food];
                            StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "food 50"));

                        }
                        else if(resourceType == 1)
                        {
                            StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "wood 50"));
                            _user.Resources[ResourceType.Wood] += 50;
                            resourceValue = (int)_user.Resources[ResourceType.Wood];

                        }
                        else
                        {
                            StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "stone 50"));
                            _user.Resources[ResourceType.Stone] += 50;
                            resourceValue = (int)_user.Resources[ResourceType.Stone];
                        }

                        _resourcesEventData = new EventData("OnResourceCollectedEvent");
                        _resourcesEventData.Data["type"] = resourceType;
                        _resourcesEventData.Data["amount"] = resourceValue;
                        break;
                    }
                case 2:
                    {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_CraftItem, "SilverKey"));
                        _user.AddItem(GameData.ItemType.silver_treasure_chest_key, 1);
                        break;
                    }
                case 3:
                    {
                        // The life is added at once; _livesAdded defers the event and heart effect
                        // to ShowRewardPopup.
                        _user.Lives++;
                        MelvedexAnalyticsWrapper.AddResource("Live", 1, "SlotMachine", "LiveReward");
                        _livesAdded = true;
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Live, "1 live"));
                        break;
                    }
            }
        }
        else if (itemKeys.Count == 1)
        {
            // Three-of-a-kind amounts are multiples of the multiplier: at 1, that gives 20 gold, 5 feathers
            // or 5 power-ups, while royal commendations are a fixed 2.
            int multiplier = 1;
            
            // Three sevens become the three-of-a-kind reward of a random one of the other four
            // icons.
            if(itemKeys[0] == (int)icons.Seven)
            {
                itemKeys[0] = Random.Range(0, 4);
            }

            switch(itemKeys[0])
            {
                case (int)icons.GoldBar:
                    {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, (multiplier * 20).ToString()));
                        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Gold.ToString(), multiplier * 20, "SlotMachine", ItemSlotUIController.ShopRewardType.Gold.ToString());
                        break;
                    }
                case (int)icons.PhoenixFeather:
                    {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_CraftItem, "PhoenixFeather " + (multiplier * 5).ToString()));
                        _user.Feathers += multiplier * 5;
                        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Pheather.ToString(), multiplier * 5, "SlotMachine", GameData.ShopItemType.PhoenixFeather.ToString());
                        break;
                    }
                case (int)icons.RoyalCommendation:
                    {
                        int count = 2;
                        _user.RoyalCommendation += count;
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_RoyalCommendation, count.ToString()));
                        break;
                    }
                case (int)icons.PowerUps:
                    {
                        AddRandomPowerUp(multiplier * 5);
                        break;
                    }
            }
        }
        else 
        {
            // With two distinct keys, k picks the key counted twice, so the order of the
            // dictionary keys doesn't matter: if the first key has count 1, k is 1.
            int k = iconsCount[itemKeys[0]] == 2 ? 0 : 1;
            
            // Only a pair of sevens is re-rolled; a single seven beside another pair just loses.
            if(itemKeys[k] == (int)icons.Seven)
            {
                itemKeys[k] = Random.Range(0, 4);
            }

            switch(itemKeys[k])
            {
                case (int)icons.GoldBar:
                    {
                        // Pair rewards are 5 gold, 1 feather, 1 commendation or 1 power-up.
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, "5"));
                        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Gold.ToString(), 5, "SlotMachine", ItemSlotUIController.ShopRewardType.Gold.ToString());
                        break;
                    }
                case (int)icons.PhoenixFeather:
                    {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_CraftItem, "PhoenixFeather 1"));
                        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Pheather.ToString(), 1, "SlotMachine", GameData.ShopItemType.PhoenixFeather.ToString());
                        _user.Feathers++;
                        break;
                    }
                case (int)icons.RoyalCommendation:
                    {
                        int count = 1;
                        _user.RoyalCommendation += count;
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_RoyalCommendation, count.ToString()));
                        break;
                    }
                case (int)icons.PowerUps:
                    {
                        AddRandomPowerUp(1);
                        break;
                    }
            }
        }
    }

    void OnRewardReceived()
    {
        // On the first reward, tutorial "24" is shown and the free-spin timer starts when
        // tutorials are on; otherwise the tutorial is just marked as shown. OnEnable then
        // refreshes the daily reward blink and the exclamation mark.
        if(!_user.IsTutorialShowed("24"))
        {
            if(_user.Tutorials)
            {
                GameManager.Instance.ShowTutorialOnTopOfWindow("24");
                _user.LastFreeSpinTimeTicks = System.DateTime.Now.Ticks;
            }
            else
            {
                _user.SetTutorialShowed("24");
            }
            OnEnable();
        }
        else
        {
            // Afterwards, with zero tokens and more than 10 minutes since the last offer, an ad
            // spin is offered after 1 s; for example, an offer 11 minutes ago qualifies.
            System.TimeSpan span = new System.TimeSpan(System.DateTime.Now.Ticks - _user.LastFreeSpinTimeTicks);
            if(_user.SlotTokens == 0 && span.TotalMinutes > 10)
            {
                Invoke("ShowAdsForSpin", 1f);
            }
        }
        // Restores the knob and the daily reward button that SpinKnobDown disabled.
        knobeUp.SetActive(true);
        btnDailyRewards.interactable = true;
        ShowTokenAmount();
    }

    void UpdateResourceBar()
    {
        if(_resourcesEventData != null)
        {
            GameManager.Instance.EventManager.CallOnResourceCollectedEvent(_resourcesEventData);
            _resourcesEventData = null;
        }
    }

    /// <summary>
    /// Candidates are the power-up types whose PowerUpsState is above -1, with Bomb as the fallback
    /// when none are. It picks one at random, shows a popup reading "Type amount" and adds amount
    /// to that type's counter.
    /// </summary>
    void AddRandomPowerUp(int amount)
    {
        List<GameData.PowerUpType> openedPowerUps = new List<GameData.PowerUpType>();
        foreach(GameData.PowerUpType type in System.Enum.GetValues(typeof(GameData.PowerUpType)))
        {
            if(_user.PowerUpsState[type] > -1)
            {
                openedPowerUps.Add(type);
            }
        }
        if(openedPowerUps.Count == 0)
        {
            openedPowerUps.Add(GameData.PowerUpType.Bomb);
        }
        int index = Random.Range(0, openedPowerUps.Count);
        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_PowerUp, openedPowerUps[index].ToString() + " " + amount));
        _user.PowerUpCounter[openedPowerUps[index]] += amount;
    }

    /// <summary>
    /// True while any reel is still tweening.
    /// </summary>
    bool IsRotate()
    {
        bool f = false;
        foreach (GameObject g in Slots)
        {
            if (g.GetComponent<SlotController>().isTween)
            {
                f = true;
            }
        }
        return f;
    }

    /// <summary>
    /// Every reel calls this as it stops, playing the stop sound each time; rewards are handed out
    /// only on the last call, when no reel still turns.
    /// </summary>
    public void OnStopSpin()
    {
        MusicManager.playSound("slow_machine_slot_stop");
        bool s = IsRotate();
        if (!s)
        {
            spinningSound.Stop();
            GetRewards();
        }
    }

    /// <summary>
    /// Same flow as SpinKnobDown without the token check, the token spend or the coin animation;
    /// the ad callback uses it for a free spin.
    /// </summary>
    public void SpinKnobDownForce()
    {
        MusicManager.playSound("slow_machine_coin_drop");     
        isPlay = true;
        ShowTokenAmount();
        knobeUp.GetComponent<Button>().interactable = false;
        GameObject.Find("RemainingTokens").transform.GetComponent<Button>().interactable = false;
        btnDailyRewards.interactable = false;
        StartCoroutine("WaitAnkPickUpKnobe");
    }

    public void SpinKnobDown()
    {
        // No spin starts while one is running or when no tokens remain.
        if (isPlay == false && _user.SlotTokens > 0)
        {
            isFirstSpinMade = true;
            MusicManager.playSound("slow_machine_coin_drop");        
            isPlay = true;
            _user.SlotTokens--;
            MelvedexAnalyticsWrapper.SpendResource(ItemSlotUIController.ShopRewardType.Token.ToString(), 1, "SlotMachine", GameData.ShopItemType.SlotToken.ToString());
            ShowTokenAmount();
            // The coin is reset to the origin and slides 150 units left over 0.5 s.
            token.transform.localPosition = Vector2.zero;
            LeanTween.moveLocal(token, new Vector2(-150, 0), 0.5f);
            knobeUp.GetComponent<Button>().interactable = false;
            GameObject.Find("RemainingTokens").transform.GetComponent<Button>().interactable = false;
            btnDailyRewards.interactable = false;
            StartCoroutine("WaitAnkPickUpKnobe");
        }
    }

    /// <summary>
    /// After 1.1 s the knob shows lowered and the reels start, then 0.9 s later the knob is raised
    /// again while the reels keep spinning on their own.
    /// </summary>
    IEnumerator WaitAnkPickUpKnobe()
    {
        yield return new WaitForSeconds(1.1f);
        MusicManager.playSound("slot_machine_level_pull");
        knobeUp.gameObject.SetActive(false);
        knobeDown.gameObject.SetActive(true);
        StartTween();
        
        yield return new WaitForSeconds(0.9f);        
        knobeDown.gameObject.SetActive(false);
        knobeUp.gameObject.SetActive(true);
    }

    public void OnDailyRewardsClick()
    {
        // Ignored during a spin; otherwise hides this screen and asks for the daily rewards form,
        // naming the slot machine as initiator.
        if(!isPlay)
        {
            Hide();
            EventData eventData = new EventData("OnOpenFormNeededEvent");
            eventData.Data["form"] = UIConsts.FORM_ID.DAILY_REWARDS;
            eventData.Data["initiator"] = UIConsts.FORM_ID.SLOT_MACHINE;

            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
        }
    }

    public void OnBuyMoreButtonClick()
    {
        // Ignored during a spin; otherwise opens the shop on its SlotToken tab.
        if(!isPlay)
        {
            Hide();
            EventData eventData = new EventData("OnOpenFormNeededEvent");
            eventData.Data["form"] = UIConsts.FORM_ID.SHOP;
            eventData.Data["tab"] = "SlotToken";
            eventData.Data["fromScreen"] = "slotmachine";            

            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);

        }
    }

    void ShowAdsForSpin()
    {
        // The timestamp updates before the ad-ready check, so the next offer waits another 10
        // minutes even when no ad was ready.
        _user.LastFreeSpinTimeTicks = System.DateTime.Now.Ticks;
        if(MelvedexAdsManager.Instance.IsReady())
        {
            EventData eventData = new EventData("OnOpenFormNeededEvent");
            eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            eventData.Data["type"] = "confirmation_dialog";
            eventData.Data["parameter"] = Localer.GetText("SM_AdsForFreeSpin");
            // Yes shows an interstitial ad, and HandleShowResult then starts a free spin.
            eventData.Data["callbackYes"] = new UnityEngine.Events.UnityAction(
                () => 
                    {
                        MelvedexAdsManager.Instance.ShowInterstitial(HandleShowResult);
                    });
            
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
        }
        else
        {
            Debug.LogWarning("Advertisement not ready.");
        }
    }

    void HandleShowResult()
    {
        // The free spin runs through SpinKnobDownForce 0.5 s later, so no token is spent.
        Invoke("SpinKnobDownForce", 0.5f);
    }

    void Hide()
    {
        // The UI controller sits two levels up the hierarchy.
        SlotMachineUIController smuic = transform.parent.parent.GetComponent<SlotMachineUIController>();
        smuic.HideArrowAtButton();
        smuic.Hide();
    }
}
