/*
 * Drives the window shown before a level starts. When it is opened for a level, it fills in the
 * level's object counts, the gold-key marker, the star thresholds, the badge state and a
 * leaderboard of up to six rows. When play is requested, it starts the level. Start gathers every
 * widget reference and creates the leaderboard rows once, and OpenForm and Refill rely on them.
 * UpdateStars and Refill read the star thresholds that OnMapLoadComplete writes; when the level
 * info is already cached, this write happens before they run. Refill merges friend or fake entries
 * with locally saved users, sorts them and trims them to the visible rows; the scrollbar value
 * then picks which rows are drawn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using LeaderBoard;

public class PlayWindowUIController : BaseUIController
{
    /// <summary>
    /// Level number shown and played. Start sets it to -1, and OpenForm replaces it when it
    /// receives "level". It is 1-based, because XML entries are read at index _level - 1.
    /// </summary>
    private int _level;
    public string MapsPath = "Levels";
    /// <summary>
    /// Selects the scene in PlayLevel: "challenge" goes to the challenge scene, and any other value
    /// goes to the normal match-3 scene.
    /// </summary>
    private string _type;
    /// <summary>
    /// Start adds this trigger to BadgeBack only when a further badge stage exists, so OpenForm
    /// checks it for null before enabling it.
    /// </summary>
    public PopupTrigger _popupTrigger;

    public GameObject BadgeBack { get; set; }

    public Image GoldKey { get; set; }

    public List<Text> CaptionTexts { get; set; }

    public List<Text> ValueTexts { get; set; }

    public List<int> Values { get; set; }

    public Text LevelText { get; set; }

    public Scrollbar Scroll { get; set; }

    /// <summary>
    /// The LIST_SIZE row widgets created in Start. They are reused for whichever leaderboard
    /// entries the scroll position selects.
    /// </summary>
    private List<PlayListItem> _scrollItems;
    /// <summary>
    /// Rebuilt by each Refill. After MovePlayerUp it holds at most LIST_SIZE entries, highest
    /// points first, each with its 1-based Place.
    /// </summary>
    private List<LeaderboardData> _leaders;
    /// <summary>
    /// UniqueId given to the local user's entry during Refill. The fake-entry loop reads it before
    /// the user loop updates it, so that loop sees the value from the previous Refill.
    /// </summary>
    private int _currentUserId;

    private GameObject[] _stars;
    private GameObject _starsBacks;
    private List<GameObject> _targetScorePopups;

    /// <summary>
    /// Points needed for each star, indexed 0 to STARS_TO_WIN - 1. Index 2 also scales the fake
    /// players' points in Refill.
    /// </summary>
    private List<int> _pointsForStars;

    /// <summary>
    /// Map position stored into the user settings by PlayLevel.
    /// </summary>
    private Vector3 _pointPos;

    private const int LIST_SIZE = 6;

    /// <summary>
    /// Local position of the first row. Each following row sits ITEMS_DY lower, so row 3 is at y =
    /// 60 - 50 * 3 = -90.
    /// </summary>
    private const float START_X = 148;
    private const float START_Y = 60;

    private const float ITEMS_DY = 50;

    private UIButton _playButton;
    private Text _playButtonText;

    /// <summary>
    /// Read once in Start. It picks the row prefab and decides whether friends enter the
    /// leaderboard.
    /// </summary>
    private bool _loadFacebookFriends;

    private Transform _additionalFon;

    /// <summary>
	/// Handler of the open form event
	/// </summary>
	/// <param name="e">event data</param>
	public override bool OpenForm(EventData e)
	{
        TryRescale();

        // Returns without touching any level data, so the window keeps whatever the previous level
        // filled in.
        if (e.Data.ContainsKey("justopen")) return true;

        // Starts the level at once. A life is spent first unless the event also carries "ad".
        if (e.Data.ContainsKey("play"))
        {
            if (!e.Data.ContainsKey("ad"))
            {
                // The life is removed and reported as spent, then the lives-changed event is sent
                // with sign "-" so listeners can show a decrease.
                Singleton<GameManager>.Instance.Player.Lives--;
                MelvedexAnalyticsWrapper.SpendResource("Live", 1, "PlayLevel", "LiveReward");
                Singleton<GameManager>.Instance.Settings.UpdateHorseBeforeLevel();

                EventData evnt = new EventData("OnLivesCountChangedEvent");
                evnt.Data["sign"] = "-";
                Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(evnt);
            }

            PlayLevel();

            return false;
        }
        // Preload data about the level
        if (e.Data.ContainsKey("level"))
        {
            _level = (int)e.Data["level"];

            // Reads "Resume" when the level saved in the user settings is this one, otherwise
            // "Play".
            if (Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level)
            {
                _playButtonText.text = Localer.GetText("Resume");
            }
            else
            {
                _playButtonText.text = Localer.GetText("Play");
            }

            // The play button is disabled and half transparent only when no lives remain and this
            // is not the saved level, so a saved level can still be resumed with zero lives. The
            // button's popup trigger is active only in that disabled state.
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

            _type = (string)e.Data["type"];

            // Default map position unless the caller passes both "x" and "y". These must be boxed
            // floats, since unboxing another numeric type throws InvalidCastException.
            _pointPos = new Vector2(18.64681f, 23.70441f);
            if (e.Data.ContainsKey("x"))
            {
                _pointPos.x = (float)e.Data["x"];
                _pointPos.y = (float)e.Data["y"];
            }

            LevelText.text = Localer.GetText("level") + " " + _level.ToString();

            // Cached level info is used when present. Otherwise the map is loaded from the XML
            // entry at index _level - 1 (level 1 reads Items[0]), with OnMapLoadComplete as the
            // callback.
            MatchLevelInfo lInfo = null;
            Singleton<GameManager>.Instance.Settings.LevelsInfo.TryGetValue(_level, out lInfo);
            if (lInfo == null)
            {
                var mapData = new MatchMapDataLoader(Singleton<GameManager>.Instance.GameData.XMLmapData.Items[_level - 1].Level, OnMapLoadComplete, _level);
            }
            else
                OnMapLoadComplete(lInfo);
            
            // Caption order matches the ValueTexts indices that OnMapLoadComplete fills.
            CaptionTexts[0].text = Localer.GetText("TreasureChests");
            CaptionTexts[1].text = Localer.GetText("ResourceVeins");
            CaptionTexts[2].text = Localer.GetText("Rocks");
            CaptionTexts[3].text = Localer.GetText("GroundTiles");
            CaptionTexts[4].text = Localer.GetText("CratesAndDirt");

            BadgeBack.SetActive(true);

            // The badge image stays active. Its alpha is set instantly to 0 when this level's
            // badge is not earned, and to 1 when it is.
            if (!Singleton<GameManager>.Instance.Settings.User.MapPointsData[_level.ToString()].Badge)
            {
                if (_popupTrigger != null)
                {
                    _popupTrigger.enabled = true;
                }
                var bimg = BadgeBack.transform.Find("Badge").GetComponent<Image>();
                bimg.CrossFadeAlpha(0.0f, 0.0f, false);
            }
            else
            {
                if (_popupTrigger != null)
                {
                    _popupTrigger.enabled = true;
                }
                var bimg = BadgeBack.transform.Find("Badge").GetComponent<Image>();
                bimg.CrossFadeAlpha(1.0f, 0.0f, false);
            }

            // The stars are refreshed first. The rows are hidden next, and Refill then
            // reinitialises and activates the rows that have data.
            UpdateStars();

            SetVisibleLeaderboard(false);

            Refill();
        }
        return true;
    }

    /// <summary>
    /// Passes the state to each row's SetVisible.
    /// </summary>
    public void SetVisibleLeaderboard(bool state)
    {
        for(int i = 0; i < _scrollItems.Count; ++i)
        {
            _scrollItems[i].SetVisible(state);
        }
    }

    private void HideStars() 
    {
        _starsBacks.SetActive(false);
        for (int i = 0; i < MapConsts.STARS_TO_WIN; i++)
        {
            _stars[i].SetActive(false);
        }
    }

    /// <summary>
    /// Activates each row and calls DisableItem with its index.
    /// </summary>
    private void HideLeaderboards()
    {
        for (int i = 0; i < LIST_SIZE; ++i)
        {
            _scrollItems[i].gameObject.SetActive(true);
            _scrollItems[i].DisableItem(i);
        }
    }

    /// <summary>
    /// Sets each row's active state to the given value and calls DisableItem with its index.
    /// </summary>
    private void ShowLeaderboard(bool state)
    {
        for (int i = 0; i < LIST_SIZE; ++i)
        {
            _scrollItems[i].gameObject.SetActive(state);
            _scrollItems[i].DisableItem(i);
        }
    }

    /// <summary>
    /// With at least one invited friend, opens friend selection in SendLife mode. Otherwise it
    /// shows an information dialog whose yes-callback opens friend selection in SendInvite mode,
    /// with a no-friends message.
    /// </summary>
    public void ButtonSendAllOnClick()
    {
        if (Singleton<GameManager>.Instance.Facebook.InvitedFriendsCount() > 0)
        {
            var evnt = new EventData("OnOpenFormNeededEvent");
            evnt.Data["form"] = UIConsts.FORM_ID.SELECTFRIENDS_WINDOW;
            evnt.Data["WindowMode"] = SelectFriendsUIController.WindowMode.SendLife;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(evnt);
        }
        else
        {
            var evnt = new EventData("OnOpenFormNeededEvent");
            evnt.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            evnt.Data["type"] = "information_dialog";
            evnt.Data["parameter"] = Localer.GetText("FB_NoInvitedFriends");
            evnt.Data["callbackYes"] = (UnityAction)delegate
            {
                var evnt2 = new EventData("OnOpenFormNeededEvent");
                evnt2.Data["form"] = UIConsts.FORM_ID.SELECTFRIENDS_WINDOW;
                evnt2.Data["WindowMode"] = SelectFriendsUIController.WindowMode.SendInvite;
                evnt2.Data["NoFriendsMessage"] = Localer.GetText("FB_NoFacebookFriends");
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(evnt2);
            };
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(evnt);
        }
    }

    /// <summary>
    /// Earned stars are drawn opaque. Unearned stars stay active but fully transparent, so their
    /// popups can still show each threshold as "N pts".
    /// </summary>
    private void UpdateStars()
    {
        _starsBacks.SetActive(true);

        int count = Singleton<GameManager>.Instance.Settings.User.MapPointsData[_level.ToString()].Stars;
        int i = 0;
        // Indexes _stars by the saved star count, so a count above three would run past the
        // array's three entries.
        for (i = 0; i < count; i++)
        {
            _stars[i].SetActive(true);

            var clr = _stars[i].GetComponent<Image>().color;
            clr.a = 255.0f;
            _stars[i].GetComponent<Image>().color = clr;

            _stars[i].GetComponent<PopupTrigger>().SetText(_pointsForStars[i].ToString() + " " + Localer.GetText("pts"));
        }

        // Continues from the first unearned star.
        for (int j = i; j < MapConsts.STARS_TO_WIN; j++)
        {
            _stars[j].SetActive(true);
            var clr = _stars[j].GetComponent<Image>().color;
            clr.a = 0.0f;
            _stars[j].GetComponent<Image>().color = clr;

            _stars[j].GetComponent<PopupTrigger>().SetText(_pointsForStars[j].ToString() + " " + Localer.GetText("pts"));
        }

        //set scores
        if (count >= 3)
        {
            // With all three stars earned, every target bubble is hidden and every star keeps its
            // own popup.
            for (int i2 = 0; i2 < _targetScorePopups.Count; i2++)
            {
                _targetScorePopups[i2].SetActive(false);
                _stars[i2].GetComponent<PopupTrigger>().enabled = true;
            }
        }
        else
        {
            // Only the bubble at index count, the next star to earn, is shown. For example, with 1
            // star, bubble 1 appears over _stars[1], shows _pointsForStars[1], and that star's own
            // popup is switched off.
            for (int i2 = 0; i2 < _targetScorePopups.Count; i2++)
            {
                if (i2 != count)
                {
                    _targetScorePopups[i2].SetActive(false);
                    _stars[i2].GetComponent<PopupTrigger>().enabled = true;
                }
                else
                {
                    _targetScorePopups[i2].SetActive(true);
                    _stars[i2].GetComponent<PopupTrigger>().enabled = false;

                    var tSc2Pos = _targetScorePopups[i2].transform.localPosition;
                    // Only x is taken from the star, so the bubble keeps its own height.
                    tSc2Pos.x = _stars[count].transform.localPosition.x;
                    _targetScorePopups[i2].transform.localPosition = tSc2Pos;

                    var score = _targetScorePopups[i2].transform.FindChild("Score").GetComponent<Text>();
                    score.text = _pointsForStars[count] + " " + Localer.GetText("pts"); 
                }
            }
        }
    }

    public void Refill()
    {
        // Rebuilt from scratch. uniqueId grows by one per added entry, so friend or fake slots
        // take ids 0 to FAKE_ACCAUNTS_COUNT - 1 and saved users follow.
        _leaders.Clear();

        int uniqueId = 0;
        int playerAvatarId = Singleton<GameManager>.Instance.Settings.User.AvatarId;

        var adsHorList = new List<FacebookFriend>();
        if (_loadFacebookFriends)
        {
            // Keeps friends who are not invited, and invited friends with a positive score.
            for (int i = 0; i < Singleton<GameManager>.Instance.Facebook.FriendsList.Count; i++)
            {
                if (!Singleton<GameManager>.Instance.Facebook.FriendsList[i].isInvited 
                    || (Singleton<GameManager>.Instance.Facebook.FriendsList[i].isInvited && Singleton<GameManager>.Instance.Facebook.FriendsList[i].currentScore > 0))
                {
                    if (!Singleton<GameManager>.Instance.Facebook.FriendsList[i].isInvited)
                    {
                        // Writes a random negative score into the shared friend entry. Integer
                        // Random.Range excludes its maximum, so the value lies from -10000 to -2.
                        // After the descending sort, uninvited friends fall below scoring friends
                        // in random order.
                        Singleton<GameManager>.Instance.Facebook.FriendsList[i].currentScore = UnityEngine.Random.Range(-10000, -1);
                    }

                    adsHorList.Add(Singleton<GameManager>.Instance.Facebook.FriendsList[i]);
                }
            }

            adsHorList.Sort(SortFriendsByScore);
        }

        // Add friends or fake horses
        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
        {
            // Each slot takes the i-th sorted friend when there is one; otherwise it gets a
            // localized fake name and points.
            LeaderboardData data;
            data = new LeaderboardData();
            if (_loadFacebookFriends && adsHorList.Count > i)
            {
                var facebookFriend = adsHorList[i];
                data.Name = facebookFriend.name;
                data.UniqueId = uniqueId;
                data.FacebookId = facebookFriend.id;
                if (facebookFriend.isInvited)
                {
                    data.Points = (int)adsHorList[i].currentScore;
                }
                else
                {
                    // Uninvited friends get -1 points, so they rank below anyone with a real
                    // score.
                    data.Points = -1;
                }
            }
            else
            {
                data.Name = Localer.GetText("FakePlayer_" + i.ToString());
                data.UniqueId = uniqueId;
                // Fake points are this slot's percentage for the level times the third-star
                // threshold, divided by 100. For example, 80 with a threshold of 5000 gives 4000.
                // This needs _pointsForStars filled and a Percentages entry for every slot.
                data.Points = (int)(Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * (float)_pointsForStars[2] / 100.0f);
            }

            data.IsPlayer = false;
            data.Place = 0;
            
            // The avatar normally equals the slot id. When that collides with the player's avatar,
            // an even id takes 6, and an odd id takes 5 or 7 depending on the parity of
            // _currentUserId. For example, slot 3 with _currentUserId 8 gets 5.
            if (uniqueId == playerAvatarId)
            {
                if (uniqueId % 2 == 0)
                {
                    data.AvatarId = 6;
                }
                else
                {
                    if (_currentUserId % 2 == 0)
                    {
                        data.AvatarId = 5;
                    }
                    else
                    {
                        data.AvatarId = 7;
                    }
                }
            }
            else
            {
                data.AvatarId = uniqueId;
            }

            _leaders.Add(data);
            ++uniqueId;
        }

        // Add horses from settings
        string myName = Singleton<GameManager>.Instance.Settings.User.Name;
        // Each saved user gets its best points for this level, or 0. The local user, matched by
        // name, is always added and flagged IsPlayer. When logged in, its points and id come from
        // the leaderboard and login instead. Other users are added only with positive points.
        foreach (KeyValuePair<string, UserData> entry in Singleton<GameManager>.Instance.Settings.Users)
        {
            LeaderboardData ldata;
            ldata = new LeaderboardData();
            ldata.Name = entry.Key;
            ldata.UniqueId = uniqueId;
            ldata.Points = 0;
            ldata.Place = 0;
            ldata.AvatarId = Singleton<GameManager>.Instance.Settings.Users[ldata.Name].AvatarId;
            string level = _level.ToString();
            if(entry.Value.MapPointsData.ContainsKey(level))
            {
                ldata.Points = entry.Value.MapPointsData[level].MaxPoints;
            }
            if (ldata.Name == myName)
            {
                // Remembered for ItemNumberToNorm and for the avatar choice on the next Refill.
                _currentUserId = ldata.UniqueId;
                if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
                {
                    ldata.Points = LeaderboardManager.currentScore;
                    ldata.FacebookId = Singleton<GameManager>.Instance.Facebook.GetMyID();
                }
                ldata.IsPlayer = true;
                _leaders.Add(ldata);
                uniqueId++;
            }
            else if (ldata.Points > 0)
            {
                ldata.IsPlayer = false;
                _leaders.Add(ldata);
                uniqueId++;
            }
        }

        // Sort horses by points
        _leaders.Sort(SortByPoints);

        // The sort runs in descending order, and List.Sort leaves ties in no fixed order.
        // MovePlayerUp then puts the player ahead of its ties and trims the list before the scroll
        // position and rows are set.
        MovePlayerUp();
        SetCurrentItemNormStart();

        ReInit();
    }

    // Get player place
    private void MovePlayerUp()
    {
        // Index of the first IsPlayer entry. If none is found it stays 0, and nothing moves.
        int playerPlace = 0;
        for (int i = 0; i < _leaders.Count; ++i)
        {
            if (_leaders[i].IsPlayer)
            {
                playerPlace = i;
                break;
            }
        }

        // Move player up in global list
        for (int i = playerPlace - 1; i >= 0; --i)
        {
            // After the descending sort, only entries with equal points are passed. For example,
            // points [900, 500, 500, 500(player)] leave the player at index 1.
            if (_leaders[i].Points <= _leaders[i + 1].Points)
            {
                var t = _leaders[i];
                _leaders[i] = _leaders[i + 1];
                _leaders[i + 1] = t;
                playerPlace = i;
            }
            else
            {
                break;
            }
        }

        // Set places
        for (int i = 0; i < _leaders.Count; ++i)
        {
            // Places are 1-based. Each entry is copied out, changed and written back, so the
            // change holds even if LeaderboardData is a struct.
            var t = _leaders[i];
            t.Place = i + 1;
            _leaders[i] = t;
        }

        // Keep the top four, the one above the player and the player, at most LIST_SIZE items
        if (playerPlace > 5)
        {
            // For example, with the player at index 9, RemoveRange(4, 4) drops indices 4 to 7: the
            // entry from index 8 moves to 4 and the player to 5. Places were set before trimming,
            // so real ranks survive.
            _leaders.RemoveRange(4, playerPlace - 5);
        }
        // Drops whatever follows the first LIST_SIZE entries.
        if (_leaders.Count > LIST_SIZE)
        {
            _leaders.RemoveRange(LIST_SIZE, _leaders.Count - LIST_SIZE);
        }
    }

    /// <summary>
    /// The CompareTo result is negated to give highest points first.
    /// </summary>
    private static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
    {
        return o1.Points.CompareTo(o2.Points) * (-1);
    }

    /// <summary>
    /// Negated for highest score first.
    /// </summary>
    private static int SortFriendsByScore(FacebookFriend f1, FacebookFriend f2)
    {
        return f1.currentScore.CompareTo(f2.currentScore) * (-1);
    }

    /// <summary>
    /// With fewer than LIST_SIZE + 1 entries, the scroll resets to the top and is hidden. Otherwise
    /// the position is computed from the player's UniqueId, and the scrollbar is still hidden.
    /// </summary>
    private void SetCurrentItemNormStart()
    {
        if (_leaders.Count < LIST_SIZE + 1)
        {
            Scroll.value = 0;
            Scroll.gameObject.SetActive(false);
        }
        else
        {
            Scroll.gameObject.SetActive(false);
            Scroll.value = ItemNumberToNorm(_currentUserId);
        }

        UpdateScrollList();
    }

    private void UpdateScrollList()
    {
        // Row i shows the entry at the scroll's first index plus i, with the displayed place taken
        // from the index rather than Place. Rows past the end are deactivated.
        int itemNr = NormToItemNumber(Scroll.value);
        for (int i = 0; i < LIST_SIZE; ++i)
        {
            if (itemNr >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].InitItem(_leaders[itemNr], itemNr + 1);
                _scrollItems[i].gameObject.SetActive(true);
            }
            ++itemNr;
        }
        SelectItem();
    }

    private void SelectItem()
    {
        for (int i = 0; i < LIST_SIZE; ++i)
        {
            // Refreshes every row's highlight with the user's current lives.
            _scrollItems[i].UpdateHighlight(Singleton<GameManager>.Instance.Settings.User.Lives, false);
        }
    }

    private void Start()
    {
        // Every reference gathered here is used by OpenForm, Refill and the scroll handlers, so
        // those depend on Start having run.
        _loadFacebookFriends = Singleton<GameManager>.Instance.Facebook.IsLoggedIn();

        transform.localScale = Vector3.one;
        _pointsForStars = new List<int>();

        _level = -1;
        _leaders = new List<LeaderboardData>();
        var fon = transform.Find("PlayWindowFon");

        _additionalFon = fon.Find("AdditionalFon");

        CaptionTexts = new List<Text>();
        // Five captions and five values, indices 0 to 4, in the order OpenForm and
        // OnMapLoadComplete use.
        for (int i = 0; i < 5; i++)
        {
            CaptionTexts.Add(fon.Find("CaptionText_" + i.ToString()).GetComponent<Text>());
        }

        ValueTexts = new List<Text>();
        for (int i = 0; i < 5; i++)
        {
            ValueTexts.Add(fon.Find("ValueText_" + i.ToString()).GetComponent<Text>());
        }

        LevelText = fon.Find("LevelText").GetComponent<Text>();

        Values = new List<int> { 0, 0, 0, 0 };

        // The send-all button and heart icon appear only when logged in.
        if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
        {
            transform.Find("ButtonSendAll").gameObject.SetActive(true);
            transform.Find("ButtonSendAll").FindChild("Text").GetComponent<Text>().text = Localer.GetText("ButtonSendAll");
            transform.Find("HeartIcon").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("ButtonSendAll").gameObject.SetActive(false);
            transform.Find("HeartIcon").gameObject.SetActive(false);
        }

        var play = transform.Find("PlayWindowPlayButton");
        _playButton = play.GetComponent<UIButton>();
        _playButtonText = play.Find("Text").GetComponent<Text>();
        _playButton.GetComponent<PopupTrigger>().SetActive(false);
        _playButton.GetComponent<PopupTrigger>().enabled = false;

        _stars = new GameObject[3];
        _stars[0] = transform.Find("PlayWindowStar_0").gameObject;
        _stars[1] = transform.Find("PlayWindowStar_1").gameObject;
        _stars[2] = transform.Find("PlayWindowStar_2").gameObject;
        _stars[0].SetActive(false);
        _stars[1].SetActive(false);
        _stars[2].SetActive(false);

        _starsBacks = transform.Find("PlayWindowGreyStars").gameObject;

        _targetScorePopups = new List<GameObject>();
        // Bubbles named _1 to _3 are stored at indices 0 to 2, lining up with the star indices in
        // UpdateStars.
        for (int i = 1; i < 4; i++)
        {
            _targetScorePopups.Add(transform.Find("PlayWindowBubble_" + i.ToString()).gameObject);
        }

        GoldKey = fon.Find("GoldKey").GetComponent<Image>();

        BadgeBack = fon.Find("BadgeBack").gameObject;

        // A badge popup is built only when a next badge stage exists. That stage's x gives the
        // badges needed, which replaces "{0}" in the localized text, and y gives the reward key
        // count. The trigger starts disabled, and OpenForm enables it.
        if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
        {
            var popupPrefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
            var parentForPopup = transform;
            _popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
            _popupTrigger.SetPopupPrefab(popupPrefab);
            _popupTrigger.SetParentForPopup(parentForPopup);
            _popupTrigger.SetTextId("badge_rules");
            _popupTrigger.enabled = false;
            var popupT = _popupTrigger.GetPopupScript().transform;
            popupT.Find("CountText").GetComponent<Text>().text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();
            string mes = Localer.GetText("BadgesNeeded");
            var reqForBadge = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
            int needCount = (int)reqForBadge.x;
            int rewardKeyCount = (int)reqForBadge.y;
            mes = mes.Replace("{0}", needCount.ToString());
            popupT.Find("NeededText").GetComponent<Text>().text = mes;
            popupT.Find("RewardAmount").GetComponent<Text>().text = rewardKeyCount.ToString();
        }
        Scroll = HelperFunctions.GetChildGameObject(fon.gameObject, "ScrollBar").GetComponent<Scrollbar>();
        Scroll.onValueChanged.AddListener(OnScrollValueChanged);
        _scrollItems = new List<PlayListItem>();
		
        GameObject prefab = null;

        _additionalFon.gameObject.SetActive(false);

        // The row prefab and the extra background depend on login state read at Start.
        if (_loadFacebookFriends)
        {
            prefab = Resources.Load("Prefabs/UI/play_window/PlayListItemFacebook") as GameObject;
            _additionalFon.gameObject.SetActive(true);
        }
        else
        {
            prefab = Resources.Load("Prefabs/UI/play_window/PlayListItem") as GameObject;
        }

        for (int i = 0; i < LIST_SIZE; ++i)
        {
            GameObject item = Instantiate(prefab);
            item.transform.SetParent(transform, false);
			
            // Rows are stacked downward from START_X, START_Y, each ITEMS_DY lower.
            item.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * i, 0.1f);
            item.name = "Item_" + i;
            _scrollItems.Add(item.GetComponent<PlayListItem>());
        }
        // Dynamic comes from the base class. Unless it is set, the window starts hidden.
        if (!Dynamic)
            gameObject.SetActive(false);
    }

    private void OnScrollValueChanged(float value)
    {
        // Re-reads Scroll.value and redraws the rows just as UpdateScrollList does.
        int itemNr = NormToItemNumber(Scroll.value);

        for (int i = 0; i < LIST_SIZE; ++i)
        {
            if (itemNr >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].InitItem(_leaders[itemNr], itemNr + 1);
                _scrollItems[i].gameObject.SetActive(true);
            }
            ++itemNr;
        }
        SelectItem();
    }

    /// <summary>
    /// Maps a scroll value to the first visible index using a step of 1/(count - LIST_SIZE + 0.5).
    /// For example, with 10 entries the step is about 0.222: 0.5 gives 2 and 1 gives 4, so the last
    /// window shows indices 4 to 9.
    /// </summary>
    private int NormToItemNumber(float norm)
    {
        if (norm == 0) return 0;
        var count = _leaders.Count;
        float calc = 1.0f / (count - (LIST_SIZE) + 0.5f);
        return (int)(norm / calc);
    }

    private float ItemNumberToNorm(int itemId)
    {
        // An id that is not found leaves the index at 0, which yields 0.
        int itemNr = 0;
        for (int i = 0; i < _leaders.Count; ++i)
        {
            if (_leaders[i].UniqueId == itemId)
            {
                itemNr = i;
                break;
            }
        }

        var count = _leaders.Count;
        // A player within the first LIST_SIZE entries keeps the list at the top.
        if (itemNr < LIST_SIZE)
        {
            return 0;
        }

        // Shifts the window back so it does not run past the end. For example, with 10 entries and
        // the player at 7, difference is 3, the start becomes 4, and the result is 4 × (1/4.5) ≈
        // 0.889.
        int difference = count - itemNr;
        if (difference < LIST_SIZE)
        {
            itemNr -= (LIST_SIZE) - difference;
        }

        float calc = 1.0f / (count - (LIST_SIZE) + 0.5f);
        return itemNr * calc;
    }

    /// <summary>
    /// To close this window
    /// </summary>
    public void StatisticWindowCloseButtonOnClick()
    {
        Hide();
    }

    private Boolean CouldShowAdForPowerUp()
    {
        return false;
    }

    public void PlayWindowPlayButtonOnClick()
    {
        // When a different level is saved, the window closes and an abandon confirmation opens
        // instead of starting play. This method itself never changes lives.
        if (Singleton<GameManager>.Instance.Settings.User.SavedLevel > 0 && Singleton<GameManager>.Instance.Settings.User.SavedLevel != _level)
        {
            Hide();

            var evnt = new EventData("OnOpenFormNeededEvent");
            evnt.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            evnt.Data["type"] = "confirm_abandon";
            evnt.Data["parameter"] = "normal";
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(evnt);
        }
        else if (CouldShowAdForPowerUp())
        {
            Hide();

            var evnt2 = new EventData("OnOpenFormNeededEvent");
            evnt2.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            evnt2.Data["type"] = "confirm_adforpowerup";
            evnt2.Data["parameter"] = "normal";
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(evnt2);
        }
        else
        {
            // Otherwise, unless CouldShowAdForPowerUp allows the ad-for-power-up confirmation, the
            // level starts.
            TryPlayLevel();
        }
    }

    private void TryPlayLevel()
    {
        PlayLevel();
    }

    private void HandleShowResult()
    {
        ShowRemoveAdsWindows();
    }

    /// <summary>
    /// Hides this window and opens the remove-ads form, whose callback starts this level.
    /// </summary>
    private void ShowRemoveAdsWindows()
    {
        Hide();

        var evnt = new EventData("OnOpenFormNeededEvent");
        evnt.Data["form"] = UIConsts.FORM_ID.REMOVE_ADS_WINDOW;
        evnt.Data["callback"] = (UnityAction)delegate
        {
            PlayLevel();
        };
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(evnt);
    }

    private Boolean CouldShowAd()
    {
        return false;
    }

    /// <summary>
    /// Stores the level number and map position in the user settings before changing scene. When
    /// SWITCH_MUSIC_IN_START is off, match-3 music is started here.
    /// </summary>
    private void PlayLevel()
    {
        Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;

        Singleton<GameManager>.Instance.Settings.User.MapLastPosX = _pointPos.x;
        Singleton<GameManager>.Instance.Settings.User.MapLastPosY = _pointPos.y;

        if (!Consts.SWITCH_MUSIC_IN_START)
        {
            MusicManager.PlayMatch3Tracks();
        }

        if (_type == "challenge")
        {
            Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
        }
        else
        {
            Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
        }
    }

    /// <summary>
    /// Used after a map load. Counts go into ValueTexts in caption order, and the gold key is
    /// opaque only for a level with a gold chest. Thresholds are rebuilt, which needs at least
    /// STARS_TO_WIN entries in StarPointsNeeded.
    /// </summary>
    private void OnMapLoadComplete(MatchMapDataLoader mapData)
    {
        ValueTexts[0].text = mapData.TreasureChestsCount.ToString();
        ValueTexts[1].text = mapData.ResourseVeinsCount.ToString();
        ValueTexts[2].text = mapData.RocksCount.ToString();
        ValueTexts[3].text = mapData.GroundTilesCount.ToString();
        ValueTexts[4].text = mapData.CratesAndDirts.ToString();

        if (mapData.IsGoldChest)
        {
            GoldKey.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        else
        {
            GoldKey.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }

        _pointsForStars.Clear();
        for (int i = 0; i < MapConsts.STARS_TO_WIN; i++)
        {
            _pointsForStars.Add(mapData.Scores.StarPointsNeeded[i]);
        }
    }

    /// <summary>
    /// Same filling as the loader overload, from cached level info.
    /// </summary>
    private void OnMapLoadComplete(MatchLevelInfo levelInfo)
    {
        ValueTexts[0].text = levelInfo.TreasureChestsCount.ToString();
        ValueTexts[1].text = levelInfo.ResourseVeinsCount.ToString();
        ValueTexts[2].text = levelInfo.RocksCount.ToString();
        ValueTexts[3].text = levelInfo.GroundTilesCount.ToString();
        ValueTexts[4].text = levelInfo.CratesAndDirts.ToString();

        if (levelInfo.IsGoldChest)
        {
            GoldKey.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        else
        {
            GoldKey.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }

        _pointsForStars.Clear();
        for (int i = 0; i < MapConsts.STARS_TO_WIN; i++)
        {
            _pointsForStars.Add(levelInfo.Scores.StarPointsNeeded[i]);
        }
    }

    public override void ReInit()
    {
        base.ReInit();
    }
}
