/*
 * Shows one avatar next to the level: the player's own when the player leads a small points
 * leaderboard, otherwise the entry ranked just above the player, with that entry's name and
 * points. Init polls until the match board is ready, then builds the list either from the player
 * and invited Facebook friends or from fake players plus profiles stored on this device, and sorts
 * it by points. UpdateAvatar runs after Init and on each score event; it raises the player's
 * points, moves the player's entry up past lower or equal scores, and redraws the avatar. A
 * fireworks effect plays whenever the shown entry changes after the first display. On cave levels
 * only the player's own avatar is shown, and it can't be clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LeaderBoard;
using UnityEngine.UI;

public class AvatarDock : MonoBehaviour 
{
    /// <summary>
    /// After Init the entries are sorted by points, highest first; UpdateAvatar keeps that order by
    /// lifting the player's entry when its score rises.
    /// </summary>
    private List<LeaderboardData> _leaders;
    /// <summary>
    /// UniqueId of the local player's entry. UniqueIds are handed out from 0 in the order entries
    /// are added, so they don't match list positions after sorting.
    /// </summary>
    private int _currentUserId;
    private int _level;

    /// <summary>
    /// Indexed by an entry's AvatarId, so the list needs a button for every AvatarId an entry can
    /// carry.
    /// </summary>
    public List<GameObject> AvatarButtons;
    public GameObject FacebookAvatarButton;
    private Image _facebookAvatarImage;
    private string _currentDisplayedID;
    
    public Text NameText;
    public Text ScoreText;
    
    public GameObject EffectPrefab;

    /// <summary>
    /// UniqueId of the entry whose avatar is shown. Init sets it to -1, so the first display plays
    /// no effect and only later changes of owner do.
    /// </summary>
    private int _currentAvatarOwner;
    private bool _caveLevel;

    /// <summary>
    /// Every assignment asks the avatar loader to load into the Facebook image, even when the ID is
    /// the same as before.
    /// </summary>
    private string CurrentDisplayedID
    {
        get
        {
            return _currentDisplayedID;
        }
        set
        {
            _currentDisplayedID = value;
            Singleton<AvatarLoader>.Instance.LoadAvatar(_facebookAvatarImage, value, false);
        }
    }

    void Awake()
    {
        EventManager.OnPointsCountChangedEvent += OnPointsCountChanged;
        EventManager.OnAddScorePoints += OnAddScorePoints;

        _facebookAvatarImage = FacebookAvatarButton.transform.Find("Mask/AvatarImage").GetComponent<Image>();
    }
    
    void OnDestroy()
    {
        EventManager.OnPointsCountChangedEvent    -= OnPointsCountChanged;
        EventManager.OnAddScorePoints -= OnAddScorePoints;
    }

    private void OnAddScorePoints(EventData e)
    {
        UpdateAvatar();
    }

    private void OnPointsCountChanged(EventData e)
    {
        UpdateAvatar();
    }

    private void UpdateAvatar()
    {
        // The higher of the board's star points and the leaderboard manager's score is used, so
        // the player's entry never falls below either.
        int playerScore = Mathf.Max(Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints, LeaderBoard.LeaderboardManager.currentScore);
        // Stays 0 unless the player's points are raised below; MovePlayerUp(0) does nothing, so an
        // unchanged score leaves the order alone.
        int playersPlace = 0;

        for (int i = 0; i < _leaders.Count; i++)
        {
            if (_leaders[i].UniqueId == _currentUserId)
            {
                if (_leaders[i].Points < playerScore)
                {
                    // The entry is copied, changed and written back, which keeps the new points in
                    // the list whether the entry type is a class or a struct.
                    LeaderboardData ld = _leaders[i];
                    ld.Points = playerScore;
                    _leaders[i] = ld;
                    playersPlace = i;
                }

                break;
            }
        }

        // Example: points [500, 300, 200] with the player last and a score of 350 give [500, 300,
        // 350] and playersPlace 2; the player swaps past 300, stops at 500 and ends at index 1.
        MovePlayerUp(playersPlace);
        
        // Every button is hidden first so that exactly one avatar, or none on a cave level, is
        // left visible.
        for (int i = 0; i < AvatarButtons.Count; i++)
        {
            AvatarButtons[i].SetActive(false);
        }
        FacebookAvatarButton.SetActive(false);
        
        if (_caveLevel)
        {
            OnCaveLevel();
            return;
        }

        // The player is searched for again because MovePlayerUp may have moved the entry.
        for (int i = 0; i < _leaders.Count; i++)
        {
            if (_leaders[i].UniqueId == _currentUserId)
            {
                // At index 0 nobody is above the player, so the player's own avatar is shown with
                // localized rank texts instead of a name and score.
                if (i == 0)
                {
                    if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
                    {
                        FacebookAvatarButton.SetActive(true);
                        CurrentDisplayedID = Singleton<GameManager>.Instance.Facebook.GetMyID();
                    }
                    else
                    {
                        AvatarButtons[_leaders[i].AvatarId].gameObject.SetActive(true);
                    }
                    NameText.text = Localer.GetText("YouAreRank");
                    ScoreText.text = Localer.GetText("NumberOne");

                    // prevOwner is -1 only before the first display, so the effect plays only when
                    // an already shown avatar is replaced.
                    int prevOwner = _currentAvatarOwner;

                    if (_currentAvatarOwner != _leaders[i].UniqueId)
                    {
                        _currentAvatarOwner = _leaders[i].UniqueId;

                        if (prevOwner != -1)
                        {
                            CreateEffect();
                        }
                    }
                }
                else
                {
                    // Otherwise the entry just above the player is the one to beat, so its avatar,
                    // name and points are shown.
                    if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
                    {
                        FacebookAvatarButton.SetActive(true);
                        CurrentDisplayedID = _leaders[i-1].FacebookId;
                    }
                    else
                    {
                        AvatarButtons[_leaders[i - 1].AvatarId].gameObject.SetActive(true);                        
                    }
                    NameText.text = _leaders[i - 1].Name;
                    ScoreText.text = _leaders[i - 1].Points.ToString();

                    int prevOwner = _currentAvatarOwner;

                    if (_currentAvatarOwner != _leaders[i-1].UniqueId)
                    {
                        _currentAvatarOwner = _leaders[i-1].UniqueId;

                        if (prevOwner != -1)
                        {
                            CreateEffect();
                        }
                    }
                }

                break;
            }
        }
    }

    void CreateEffect()
    {
        // The effect is placed under this dock at a fixed local offset and removed after four
        // seconds.
        GameObject fireworks = Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        fireworks.transform.SetParent(transform, false);
        fireworks.transform.localPosition = new Vector3(110, -10, 0);
        Destroy(fireworks, 4.0f);
    }
    
    static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
    {
        // Negating CompareTo sorts by points in descending order.
        return o1.Points.CompareTo(o2.Points) * -1;
    }

    /// <summary>
    /// On cave levels the texts are cleared and the player's own avatar is shown with its button
    /// turned off, with no ranking.
    /// </summary>
    public void OnCaveLevel()
    {
        NameText.text = string.Empty;
        ScoreText.text = string.Empty;

        if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
        {
            CurrentDisplayedID = Singleton<GameManager>.Instance.Facebook.GetMyID();
            FacebookAvatarButton.SetActive(true);
            FacebookAvatarButton.GetComponent<Button>().interactable = false;
        }
        else
        {            
            for (int i = 0; i < _leaders.Count; i++)
            {
                if (_leaders[i].UniqueId == _currentUserId)
                {
                    GameObject personalAvatarButton = AvatarButtons[_leaders[i].AvatarId];
                    personalAvatarButton.SetActive(true);
                    personalAvatarButton.GetComponent<Button>().interactable = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Polls every half second through Invoke until the player's match board exists and is
    /// initialized, then runs Init once.
    /// </summary>
    void TryInit()
    {
        if (Singleton<GameManager>.Instance.Player.MatchBoardData != null && Singleton<GameManager>.Instance.Player.MatchBoardData.Initialized)
        {
            Init();
        }
        else
        {
            Invoke("TryInit", 0.5f);
        }
    }

    void Start()
    {
        TryInit();
    }

    void Init()
    {
        _caveLevel = Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType == LevelType.Cave;

        _level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;

        // Create list;
        _leaders = new List<LeaderboardData>();

        int id = 0;

        LeaderboardData ld;

        if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
        {
            // Add ourself to list.
            ld = new LeaderboardData
            {
                Name = Singleton<GameManager>.Instance.Player.Name,
                FacebookId = Singleton<GameManager>.Instance.Player.Name,
                UniqueId = id,
                IsPlayer = true
            };

            // The player always comes first with UniqueId 0; its Points keep their default until
            // UpdateAvatar raises them to the current score.
            _leaders.Add(ld);
            _currentUserId = ld.UniqueId;
            id++;


            for (int i = 0; i < Singleton<GameManager>.Instance.Facebook.FriendsList.Count; i++)
            {
                // Only invited friends who already have a score are added; others would only rank
                // below the player.
                if (Singleton<GameManager>.Instance.Facebook.FriendsList[i].isInvited && Singleton<GameManager>.Instance.Facebook.FriendsList[i].currentScore > 0)
                {
                    ld = new LeaderboardData
                    {
                        Name = Singleton<GameManager>.Instance.Facebook.FriendsList[i].name,
                        FacebookId = Singleton<GameManager>.Instance.Facebook.FriendsList[i].id,
                        UniqueId = id,
                        IsPlayer = false,
                        Points = (int)Singleton<GameManager>.Instance.Facebook.FriendsList[i].currentScore
                    };

                    _leaders.Add(ld);

                    id++;
                }
            }
        }
        else
        {
            // The user's own avatar index, used below to keep fake players from showing the same
            // avatar.
            int indexForPlayer = Singleton<GameManager>.Instance.Settings.User.AvatarId;

            // add fake players
            int fakePlayersCount = Consts.FAKE_ACCAUNTS_COUNT;
            
            for (int i = 0; i < fakePlayersCount; i++)
            {
                // Fake points are a percentage of the level's third star threshold; for example 80
                // with StarPointsNeeded[2] of 5000 gives 4000.
                ld = new LeaderboardData
                {
                    Name = Localer.GetText("FakePlayer_" + i),
                    UniqueId = id,
                    IsPlayer = false,
                    Place = 0,
                    Points = (int)(Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[2] / 100f)
                };

                // The fake player whose id equals the user's avatar index gets a substitute avatar
                // (6, 5 or 7, chosen by parity); every other fake player uses its own id as
                // avatar.
                if (id == indexForPlayer)
                {
                    if (id % 2 == 0)
                    {
                        ld.AvatarId = 6;
                    }
                    else if (_currentUserId % 2 == 0)
                    {
                        ld.AvatarId = 5;
                    }
                    else
                    {
                        ld.AvatarId = 7;
                    }
                }
                else
                {
                    ld.AvatarId = id;
                }

                _leaders.Add(ld);
                id++;
            }

            string currentUserName = Singleton<GameManager>.Instance.Settings.User.Name;

            // add frends, whos played on your device
            foreach (KeyValuePair<string, UserData> user in Singleton<GameManager>.Instance.Settings.Users)
            {
                // Profiles stored on this device; the current user is always added, even with 0
                // points, and others only when they have points on this level.
                ld = new LeaderboardData();
                ld.Name = user.Key;
                ld.UniqueId = id;
                ld.Points = 0;
                ld.Place = 0;
                ld.AvatarId = Singleton<GameManager>.Instance.Settings.Users[ld.Name].AvatarId;

                // Points per level are keyed by the level number as a string.
                string str = _level.ToString();

                if (user.Value.MapPointsData.ContainsKey(str))
                {
                    ld.Points = user.Value.MapPointsData[str].MaxPoints;
                }

                if (ld.Name == currentUserName)
                {
                    _currentUserId = ld.UniqueId;
                    ld.IsPlayer = true;
                    _leaders.Add(ld);
                    // id only increases when an entry is added, so UniqueIds stay consecutive.
                    id++;
                }
                else if (ld.Points > 0)
                {
                    ld.IsPlayer = false;
                    _leaders.Add(ld);
                    id++;
                }
            }
        }

        _currentAvatarOwner = -1;

        // List.Sort is not stable, so entries with equal points may end up in any order.
        _leaders.Sort(SortByPoints);

        UpdateAvatar();
    }
    
    void MovePlayerUp(int playersPlace)
    {
        // Walks upward from playersPlace, swapping while the entry above has fewer or equal points
        // and stopping at the first higher one, so ties put the player above.
        for (int i = playersPlace - 1; i >= 0; i--)
        {
            if (_leaders[i].Points <= _leaders[i + 1].Points)
            {
                LeaderboardData ld = _leaders[i];
                _leaders[i] = _leaders[i + 1];
                _leaders[i + 1] = ld;
            }
            else
            {
                break;
            }
        }
    }
    
    public void AvatarButtonOnClick()
    {
        if (_caveLevel)
        {
            return;
        }

        // Clicks are ignored on cave levels and while the last level's win is still being handled;
        // otherwise the leaderboard form is opened.
        if (Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger)
        {
            return;
        }

        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.LEADERBOARD;

        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    public void FacebookAvatarButtonOnClick()
    {
        AvatarButtonOnClick();
    }
}
