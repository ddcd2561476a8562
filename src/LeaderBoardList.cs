/*
 * Builds a six-row leaderboard for one level from filler entries (Facebook friends when logged in,
 * otherwise localized fake players with scripted scores) plus the local player's entry. Init
 * creates the rows once and calls Refill, which sorts by points, lifts the player above ties,
 * trims the list around the player and paints the rows for the scrollbar value. A new best score
 * passed to UpdateUserLeaderBoard(int) runs RefillDynamic, which rebuilds the untrimmed list,
 * updates rows in place by UniqueId and tweens them to new slots when the player's rank changes.
 * Init must run before any refill, since it creates _scroll, _scrollItems and _leaders.
 */
#region Using Directives

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#endregion

public class LeaderBoardList : MonoBehaviour
{
    private const int LIST_SIZE = 6;

    private const float START_X = 148;
    private const float START_Y = 68;

    /// <summary>
    /// Vertical step between rows, so rows 0 to 5 sit at y = 68, 18, -32, -82, -132 and -182;
    /// ChangePositionsDynamic uses the same formula for its tween targets.
    /// </summary>
    private const float ITEMS_DY = 50f;

    /// <summary>
    /// Tween speed in local units per second: moving one slot (50 units) takes 50 / 150 ≈ 0.33 s.
    /// </summary>
    private const float DYNAMIC_CHANGE_SPEED = 150f;
    private const float DYNAMIC_CHANGE_DX = 50;

    public GameObject ScrollObject;

	private Scrollbar              _scroll;
	private List<PlayListItem>     _scrollItems;
    /// <summary>
    /// Entries in display order; null until the first Init, which uses that to decide whether to
    /// create the rows.
    /// </summary>
    private List<LeaderboardData>  _leaders;
    /// <summary>
    /// UniqueId of the player's entry from the last fill; the avatar substitution in the next fill
    /// reads it before it is reassigned.
    /// </summary>
    private int                    _currentUserId;
    private int                    _level;
    private int                    _maxScores;
    private bool                   _needRepaint;
    /// <summary>
    /// Index of the player in _leaders after MovePlayerUp; RefillDynamic compares the old and new
    /// values to decide whether to animate.
    /// </summary>
    private int                    _playersPlace = 0;
    /// <summary>
    /// True while tweens run; a reorder requested then only sets _needDynamicChange, which
    /// ContinueChangePositionsDynamic serves when the tweens end.
    /// </summary>
    private bool                   _inDynamicChange = false;
    private bool                   _needDynamicChange = false;

    private bool _loadFacebookFriends;
    private bool _useCurrentScore;

    private void Awake()
    {
        EventManager.OnScoreTextUpdatedEvent += UpdateUserLeaderBoard;
    }

    private void OnDestroy()
    {
        EventManager.OnScoreTextUpdatedEvent -= UpdateUserLeaderBoard;
    }

    /// <summary>
    /// Level is 1-based, since the fake score table is indexed with level - 1. The row prefab
    /// (Facebook or plain) is chosen from the login state on the first call only; later calls reuse
    /// the same rows.
    /// </summary>
    public void Init(int level, int maxScores, bool online = false, bool useCurrentScore = false)
    {
        _useCurrentScore = useCurrentScore;
        _level = level;
        _maxScores = maxScores;
		_loadFacebookFriends = GameManager.Instance.Facebook.IsLoggedIn();

        if (_leaders == null)
        {
            _scroll = ScrollObject.GetComponent<Scrollbar>();
            _scroll.onValueChanged.AddListener(OnScrollValueChanged);
            _scrollItems = new List<PlayListItem>();

            Object originalObject = null;
			if (_loadFacebookFriends)
			{
                originalObject = Resources.Load("Prefabs/UI/play_window/PlayListItemFacebook");
			} else 
			{
                originalObject = Resources.Load("Prefabs/UI/play_window/PlayListItem");
			}
            
		    for (int i = 0; i < LIST_SIZE; i++)
		    {
				var itemObject = (GameObject)Object.Instantiate(originalObject);
				itemObject.transform.SetParent(this.transform);
				itemObject.transform.localScale = Vector3.one;
				itemObject.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * i, 0.1f);
				itemObject.name = "Item_" + i;

				_scrollItems.Add(itemObject.GetComponent<PlayListItem>());
			}

            _leaders = new List<LeaderboardData>();
        }

        Refill(online);
    }

    public void Refill(bool online = false)
    {
        var user = GameManager.Instance.Settings.User;

        _leaders.Clear();

        int uniqueID = 0;
        int currentUserAvaId = user.AvatarId;

		List<FacebookFriend> FriendsList = new List<FacebookFriend>();
		if (_loadFacebookFriends)
		{
            for (int i = 0; i < GameManager.Instance.Facebook.FriendsList.Count; i++)
            {
						// Keeps friends not yet invited and invited friends who already scored
						// above zero; invited friends with no score are dropped.
						if (!GameManager.Instance.Facebook.FriendsList[i].isInvited || (GameManager.Instance.Facebook.FriendsList[i].isInvited && GameManager.Instance.Facebook.FriendsList[i].currentScore > 0))
                        {
							FriendsList.Add(GameManager.Instance.Facebook.FriendsList[i]);
						}
            }
			FriendsList.Sort(SortFriendsByScore);
		}

        // Each filler slot gets UniqueId equal to its index, taking the highest-scoring friends
        // first and falling back to fake players once friends run out.
        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
        {
            LeaderboardData fakeLeaderData = new LeaderboardData();
            
			if (_loadFacebookFriends && FriendsList.Count > i) 
			{ 
				FacebookFriend friendData = FriendsList[i];
				fakeLeaderData.Name = friendData.name;
				fakeLeaderData.UniqueId = uniqueID;
				fakeLeaderData.FacebookId = friendData.id;
				if (friendData.isInvited)
				{
                    fakeLeaderData.Points = (int)friendData.currentScore;
				} else 
				{
				    // -1 marks an uninvited friend; PlayListItem shows the localized Invite text
				    // and button for it.
				    fakeLeaderData.Points = -1;
				}
			} else 
			{
                fakeLeaderData.Name = Localer.GetText("FakePlayer_" + i);
                fakeLeaderData.UniqueId = uniqueID;
                // The fake score is a percentage of the level maximum: with 40 in the table and
                // _maxScores 5000, the entry gets 40 * 5000 / 100 = 2000 points.
                fakeLeaderData.Points = (int)(GameManager.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _maxScores / 100);
			}

			fakeLeaderData.IsPlayer = false;
            fakeLeaderData.Place = 0;
            // The filler whose id equals the player's avatar gets another one: 6 if its id is
            // even, else 5 or 7 by the parity of _currentUserId.
            if (uniqueID == currentUserAvaId)
            {
                if (uniqueID % 2 == 0)
                {
                    fakeLeaderData.AvatarId = 6;
                }
                else
                {
                    if (_currentUserId % 2 == 0)
                    {
                        fakeLeaderData.AvatarId = 5;
                    }
                    else
                    {
                        fakeLeaderData.AvatarId = 7;
                    }
                }
            }
            else
            {
                fakeLeaderData.AvatarId = uniqueID;
            }

			
            _leaders.Add(fakeLeaderData);
            uniqueID++;
        }

        string myName = user.Name;


        // Every local profile is scored, but only the one named like the current user is added, so
        // the player's UniqueId is FAKE_ACCAUNTS_COUNT.
        foreach (var localUser in GameManager.Instance.Settings.Users)
        {
            LeaderboardData userData = new LeaderboardData();
            userData.Name = localUser.Key;
            userData.UniqueId = uniqueID;

            // Starts from the current match's star points and is raised to the stored best for
            // this level when that is higher.
            userData.Points = GameManager.Instance.Player.MatchBoardData.Scores.StarPoints;
            userData.Place = 0;
            userData.AvatarId = GameManager.Instance.Settings.Users[userData.Name].AvatarId;

            string levelStr = _level.ToString();
            if (localUser.Value.MapPointsData.ContainsKey(levelStr) &&
                userData.Points < localUser.Value.MapPointsData[levelStr].MaxPoints)
            {
                userData.Points = localUser.Value.MapPointsData[levelStr].MaxPoints; // All Zones
            }


			
            if (userData.Name == myName)
            {
                _currentUserId = userData.UniqueId;
				userData.IsPlayer = true;
				// When logged in, the entry carries the player's own Facebook id and can be raised
				// to the leaderboard manager's score, or with _useCurrentScore to the larger of
				// that and the match points.
				if(GameManager.Instance.Facebook.IsLoggedIn()){
					userData.FacebookId = GameManager.Instance.Facebook.GetMyID();


                        var currentScore = LeaderBoard.LeaderboardManager.currentScore;
                        if (_useCurrentScore)
                        {
                            currentScore = Mathf.Max(LeaderBoard.LeaderboardManager.currentScore,
                                GameManager.Instance.Player.MatchBoardData.Scores.StarPoints);
                        }
                        if (currentScore > userData.Points)
                        {
                            userData.Points = currentScore;
                        }
					
				}

                _leaders.Add(userData);
                uniqueID++;
            }
            else
            {
            }
        }
        _leaders.Sort(SortByPoints);
        MovePlayerUp();

        SetCurrentItemNormStart();
    }

    /// <summary>
    /// Rebuilds the list like Refill but keeps every entry, so each row can find its own entry by
    /// UniqueId. Friends are taken without Refill's filter, and the player's score starts from the
    /// match's star points. Rows are updated in place and only reordered by animation if the
    /// player's rank moved.
    /// </summary>
    public void RefillDynamic()
    {
        int oldPlayerPlace = _playersPlace;

        var user = GameManager.Instance.Settings.User;

        _leaders.Clear();

        int uniqueID = 0;

		List<FacebookFriend> FriendsList = new List<FacebookFriend>();
		if (_loadFacebookFriends)
		{
            FriendsList.AddRange(GameManager.Instance.Facebook.FriendsList);
			FriendsList.Sort(SortFriendsByScore);
		}
        int currentUserAvaId = user.AvatarId;

        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
        {
            LeaderboardData fakeLeaderData = new LeaderboardData();
			if (_loadFacebookFriends && FriendsList.Count > i) 
			{ 
				FacebookFriend friendData = FriendsList[i];
				fakeLeaderData.Name = friendData.name;
				fakeLeaderData.UniqueId = uniqueID;
				fakeLeaderData.FacebookId = friendData.id;
				if (friendData.isInvited)
				{
                    fakeLeaderData.Points = (int)friendData.currentScore;
				} else 
				{
				    fakeLeaderData.Points = -1;
				}
			} else 
			{
                fakeLeaderData.Name = Localer.GetText("FakePlayer_" + i);
                fakeLeaderData.UniqueId = uniqueID;
                fakeLeaderData.Points = (int)(GameManager.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _maxScores / 100);
			}

            fakeLeaderData.IsPlayer = false;
            fakeLeaderData.Place = 0;
            if (uniqueID == currentUserAvaId)
            {
                if (uniqueID % 2 == 0)
                {
                    fakeLeaderData.AvatarId = 6;
                }
                else
                {
                    if (_currentUserId % 2 == 0)
                    {
                        fakeLeaderData.AvatarId = 5;
                    }
                    else
                    {
                        fakeLeaderData.AvatarId = 7;
                    }
                }
            }
            else
            {
                fakeLeaderData.AvatarId = uniqueID;
            }

            _leaders.Add(fakeLeaderData);
            uniqueID++;
        }
        string myName = user.Name;

        foreach (var localUser in GameManager.Instance.Settings.Users)
        {
            LeaderboardData userData = new LeaderboardData();
            userData.Name = localUser.Key;
            userData.UniqueId = uniqueID;
			if(_loadFacebookFriends && GameManager.Instance.Facebook.FriendsList.Count > uniqueID){
				userData.FacebookId = GameManager.Instance.Facebook.FriendsList[uniqueID].id;
			}

            userData.Points = GameManager.Instance.Player.MatchBoardData.Scores.StarPoints;
            userData.Place = 0;
            userData.AvatarId = GameManager.Instance.Settings.Users[userData.Name].AvatarId;

            string levelStr = _level.ToString();
            if (localUser.Value.MapPointsData.ContainsKey(levelStr) &&
                userData.Points < localUser.Value.MapPointsData[levelStr].MaxPoints)
            {
                userData.Points = localUser.Value.MapPointsData[levelStr].MaxPoints; // All Zones
            }

            if (userData.Name == myName)
            {
                _currentUserId = userData.UniqueId;
				if(GameManager.Instance.Facebook.IsLoggedIn()){
					userData.FacebookId = GameManager.Instance.Facebook.GetMyID();
				}
				userData.IsPlayer = true;


                var currentScore = GameManager.Instance.Player.MatchBoardData.Scores.StarPoints;

                if (_useCurrentScore)
                {
                    currentScore = Mathf.Max(LeaderBoard.LeaderboardManager.currentScore,
                        GameManager.Instance.Player.MatchBoardData.Scores.StarPoints);
                }
                if (currentScore > userData.Points)
                {
                    userData.Points = currentScore;
                }


                _leaders.Add(userData);
                uniqueID++;
            }
            else
            {
            }
        }
        _leaders.Sort(SortByPoints);
        MovePlayerUp(false);

        for (int i = 0; i < _scrollItems.Count; i++)
        {
            _scrollItems[i].InitItemDynamic(_leaders);
            if (_scrollItems[i].IsUser())
            {
                // Placing the player's row last in the hierarchy makes Unity draw it above the
                // other rows while they pass each other.
                _scrollItems[i].transform.SetAsLastSibling();
            }
        }


        if (oldPlayerPlace != _playersPlace)
        {
            TryChangePositionsDynamic();
        }
    }

    /// <summary>
    /// Queues a reorder; while tweens run, the request waits until they finish instead of
    /// interrupting them.
    /// </summary>
    private void TryChangePositionsDynamic()
    {
        _needDynamicChange = true;
        if (!_inDynamicChange)
        {
            ChangePositionsDynamic();
        }
    }

    /// <summary>
    /// Called by name through Invoke after the longest tween, so renaming it breaks the callback.
    /// </summary>
    private void ContinueChangePositionsDynamic()
    {
        _inDynamicChange = false;
        if (_needDynamicChange)
        {
            ChangePositionsDynamic();
        }
    }

    public void ChangePositionsDynamic()
    {
        _needDynamicChange = false;
        _inDynamicChange = false;

        // Index of the last active row; the scan starts at 1, so row 0 counts as active. With four
        // entries, rows 4 and 5 are inactive and this ends at 3.
        int lastItemNoZero = LIST_SIZE - 1;

        for (int i = 1; i < _scrollItems.Count; i++)
        {
            if (!_scrollItems[i].gameObject.activeSelf)
            {
                lastItemNoZero = i - 1;
                break;
            }
        }

        // Inactive rows are taken out, active ones sorted by place, and the inactive ones appended
        // back so they stay at the end.
        List<PlayListItem> TempList = new List<PlayListItem>();
        for (int i = LIST_SIZE - 1; i > lastItemNoZero; i--)
        {
            TempList.Add(_scrollItems[i]);
            _scrollItems.RemoveAt(i);
        }
        _scrollItems.Sort(SortByPlace);
        for (int i = 0; i < TempList.Count; i++)
		{
            _scrollItems.Add(TempList[i]);
		}
        TempList.Clear();

        float maxTweenTime = 0;
        for (int i = 0; i <= lastItemNoZero; i++)
        {
            GameObject pos = _scrollItems[i].gameObject;
            float newY = START_Y - ITEMS_DY * i;
            pos.name = "Item_" + i;
            // Rows already at their slot are skipped; a running tween on a row is cancelled before
            // the new one starts from its current position.
            if (newY != pos.transform.localPosition.y)
            {
                // Duration grows with distance: two slots (100 units) take 100 / 150 ≈ 0.67 s.
                float time = Mathf.Abs(newY - pos.transform.localPosition.y) / DYNAMIC_CHANGE_SPEED;
                _inDynamicChange = true;

                LeanTween.cancel(pos);
                LeanTween.moveLocalY(pos, newY, time).setEase(LeanTweenType.easeInOutSine);
                maxTweenTime = Mathf.Max(maxTweenTime, time);
            }
        }

        if (_inDynamicChange)
        {
            // The 0.01 s margin lets the last tween finish before a queued reorder runs.
            Invoke("ContinueChangePositionsDynamic", maxTweenTime + 0.01f); 
        }
    }

    /// <summary>
    /// Swaps the player upward past each entry with equal or fewer points, so ties rank the player
    /// higher: points 500, 300, 300 with the player third leave the player second. With no player
    /// entry, _playersPlace stays 0. Places are written before trimming, so trimmed lists keep true
    /// ranks.
    /// </summary>
    private void MovePlayerUp(bool remove_middle = true)
    {
        _playersPlace = 0;
        for (int i = 0; i < _leaders.Count; i++)
        {
            if (_leaders[i].IsPlayer)
            {
                _playersPlace = i;
                break;
            }
        }

        for (int i = _playersPlace - 1; i >= 0; i--)
        {
            if (_leaders[i].Points <= _leaders[i + 1].Points)
            {
                LeaderboardData temp = _leaders[i];
                _leaders[i] = _leaders[i + 1];
                _leaders[i + 1] = temp;
                _playersPlace = i;
            }
            else
            {
                break;
            }
        }

        for (int i = 0; i < _leaders.Count; i++)
        {
            LeaderboardData temp = _leaders[i];
            temp.Place = i + 1;
            _leaders[i] = temp;
        }

        // Keeps the top four, the entry just above the player and the player: with the player at
        // index 9, indices 4 to 7 go, the former index 8 becomes 4 and the player 5, then anything
        // past six entries is cut. _playersPlace keeps the untrimmed index.
        if (remove_middle)
        {
            if (_playersPlace > 5)
            {
                _leaders.RemoveRange(4, _playersPlace - 5);
            }

            if (_leaders.Count > 6)
            {
                _leaders.RemoveRange(6, _leaders.Count - 6);
            }
        }
    }

    /// <summary>
    /// Negating CompareTo gives descending order; List.Sort is not stable, so entries with equal
    /// points may come out in any order.
    /// </summary>
    private static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
    {
        return o1.Points.CompareTo(o2.Points) * -1;
    }
    private static int SortFriendsByScore(FacebookFriend f1, FacebookFriend f2)
    {
        return f1.currentScore.CompareTo(f2.currentScore) * -1;
    }
    private static int SortByPlace(PlayListItem o1, PlayListItem o2)
    {
        return o1.GetPlace().CompareTo(o2.GetPlace());
    }

    /// <summary>
    /// After Refill the list holds at most six entries, so the first branch applies there. The
    /// scrollbar is hidden either way; setting its value fires onValueChanged when the value
    /// changes.
    /// </summary>
    private void SetCurrentItemNormStart()
    {
        if (_leaders.Count < 7)
        {
            _scroll.value = 0;
            _scroll.gameObject.SetActive(false);
        }
        else
        {
              _scroll.gameObject.SetActive(false);
            _scroll.value = ItemNumberToNorm(_currentUserId);
        }
        UpdateScrollList();
    }

    private void UpdateScrollList()
    {
        // The scroll value picks the first entry shown; slots past the end of the list are hidden.
        int itemId = NormToItemNumber(_scroll.value);
        for (int i = 0; i < LIST_SIZE; i++)
        {
            if (itemId >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].InitItem(_leaders[itemId], itemId + 1);
                _scrollItems[i].gameObject.SetActive(true);
            }

            itemId++;
        }

        SelectItem();
    }

    private void SelectItem()
    {
        for (int i = 0; i < LIST_SIZE; i++)
        {
            // Once SetNeedRepaint sets the flag, every row is repainted on each call, since
            // nothing here clears it.
            _scrollItems[i].UpdateHighlight(GameManager.Instance.Settings.User.Lives, _needRepaint);
        }
    }

    private void OnScrollValueChanged(float value)
    {

        int itemId = NormToItemNumber(_scroll.value);
        for (int i = 0; i < LIST_SIZE; i++)
        {
            if (itemId >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].InitItem(_leaders[itemId], itemId + 1);
                _scrollItems[i].gameObject.SetActive(true);
            }

            itemId++;
        }
 
        SelectItem();
    }

    /// <summary>
    /// Maps 0..1 to the first visible index in steps of 1 / (count - 6 + 0.5): with 10 entries the
    /// step is 1 / 4.5 ≈ 0.222, so norm 1 gives (int)4.5 = 4 and the rows show entries 4 to 9.
    /// </summary>
    private int NormToItemNumber(float norm)
    {
        if (norm == 0)
        {
            return 0;
        }

        int leadersCount = _leaders.Count;
        float normTick = 1f / (leadersCount - LIST_SIZE + 0.5f);
 
        return (int) (norm / normTick);
    }

    /// <summary>
    /// Finds the entry with this UniqueId and returns a value that brings it into view; entries
    /// among the first six need no scroll. Near the end the window is pulled back to finish at the
    /// last entry: with 10 entries and the player at index 8, delta is 2, userPlace becomes 4 and
    /// the result is 4 / 4.5 ≈ 0.889. An unknown id counts as index 0.
    /// </summary>
    private float ItemNumberToNorm(int itemId)
    {
        int userPlace = 0;
        for (int i = 0; i < _leaders.Count; i++)
        {
            if (_leaders[i].UniqueId == itemId)
            {
                userPlace = i;
                break;
            }
        }
        
        int leadersCount = _leaders.Count;
        if (userPlace < LIST_SIZE)
        {
            return 0;
        }

        int delta = leadersCount - userPlace;
        if (delta < LIST_SIZE)
        {
            userPlace -= (LIST_SIZE - delta);
        }
        
        float normTick = 1f / (leadersCount - LIST_SIZE + 0.5f);
        return userPlace * normTick;
    }

    public void SetNeedRepaint()
    {
        _needRepaint = true;
    }

    /// <summary>
    /// Creates a map record for the current level if needed, then stores points and rebuilds the
    /// board only when they beat the saved best; equal or lower points change nothing.
    /// </summary>
    public void UpdateUserLeaderBoard(int points)
    {
        //Add record if null
        var playerManager = GameManager.Instance.Player;
        string levelStr = playerManager.CurrentLevelNumber.ToString();
        if (!playerManager.MapPointsData.ContainsKey(levelStr))
        {
            MapPointData item = new MapPointData();
            item.Id = levelStr;
            item.Stars = 0;
            item.State = 1;
            item.AnimationShowed = false;
            playerManager.MapPointsData.Add(levelStr, item);
        }

        //Check points for change
        if (points > playerManager.MapPointsData[levelStr].MaxPoints)
        {
            playerManager.MapPointsData[levelStr].MaxPoints = points;
            RefillDynamic();
        }
    }

    /// <summary>
    /// Passes the score to every row, where only the player's row uses it. The null check covers
    /// events arriving before Init; Data["points"] must hold a boxed int or the cast throws.
    /// </summary>
    void UpdateUserLeaderBoard(EventData e)
    {
        if (_scrollItems != null)
        {
            int points = (int) e.Data["points"];
            for (var i = 0; i < _scrollItems.Count; i++)
            {
                _scrollItems[i].SetPointsTextForce(points);
            }
        }
    }
}
