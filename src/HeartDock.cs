/*
 * Shows the player's lives and, while below the maximum, a countdown to the next life, restoring
 * lives as time passes. Start catches up on lives earned while the scene was closed and creates
 * the feather popup. When logged in to Facebook, it also creates the ask-lives popup. Update ticks
 * the countdown while lives are below the maximum and plays the "+n" effect whenever _effectCount
 * is set. Restores move LivesStartCounterTime forward by whole periods, so leftover time keeps
 * counting toward the next life.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HeartDock : MonoBehaviour
{
    /// <summary>
    /// Length of one restore period: each 30 full minutes since LivesStartCounterTime earn one
    /// life.
    /// </summary>
    private const int MINUTES_FOR_NEW_LIFE = 30;
    private const float CHANGE_SPEED = 0.05f;

    private Text _countText;
    private Text _descriptionText;
    public GameObject PlusButton;
    private LivesFeatherPopup _popupFeather;
    private LivesAskPopup _popupAskLives;
    private GameObject _heartDockPlusPopupPrefab;

    private int _count;
    /// <summary>
    /// True while lives are below the maximum; drives both the per-frame countdown and the plus
    /// button.
    /// </summary>
    private bool _needTimerUpdate;
    /// <summary>
    /// Seconds part of the last elapsed time, so the countdown text is rebuilt once per second; -1
    /// forces the first rebuild.
    /// </summary>
    private int _lastSeconds;
    /// <summary>
    /// Lives to show in the "+n" effect on the next Update; zero means none is pending.
    /// </summary>
    private int _effectCount;

    // Use this for initialization
    void Awake()
    {
        _needTimerUpdate = false;
        _lastSeconds = -1;

        _heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;

        EventManager.OnLivesCountChangedEvent += OnLivesCountChanged;
    }

    void OnDestroy()
    {
        EventManager.OnLivesCountChangedEvent -= OnLivesCountChanged;
    }

    void Update()
    {
        if (_needTimerUpdate == true)
            UpdateTimer();

        if (_effectCount != 0)
            ShowEffect(_effectCount);
    }

    private void OnLivesCountChanged(EventData e)
    {
        int newcount = GameManager.Instance.Settings.User.Lives;
        string sign = "+";
        // The effect amount comes from the event's "EffectText" entry, which must hold an int; a
        // null event or a missing key means no effect.
        _effectCount = (e != null && e.Data.ContainsKey("EffectText")) ? (int)e.Data["EffectText"] : 0;
        if (e != null && e.Data.ContainsKey("sign"))
        {
            sign = (string)e.Data["sign"];
        }
        _needTimerUpdate = newcount < Consts.MAX_LIVES_COUNT;

        // When a spend drops lives from full to one below, the countdown restarts from now, so a
        // stale start time cannot grant lives at once.
        if (sign == "-" && newcount == (Consts.MAX_LIVES_COUNT - 1))
        {
            GameManager.Instance.Settings.User.LivesStartCounterTime = System.DateTime.Now.Ticks;
        }

        PlusButton.SetActive(_needTimerUpdate);
        SetCount(newcount);
    }

    // Use this for initialization
    void Start()
    {
        UserData userData = GameManager.Instance.Settings.User;

        _count = userData.Lives;
        _countText = transform.Find("CountText").GetComponent<Text>();
        _descriptionText = transform.Find("DescriptionText").GetComponent<Text>();
        _needTimerUpdate = _count < Consts.MAX_LIVES_COUNT;

        GameObject prefab = Resources.Load("Prefabs/UI/match_3_main_menu/LivesFeatherPopup", typeof(GameObject)) as GameObject;
        GameObject instance = Instantiate(prefab, prefab.transform.position, Quaternion.identity) as GameObject;
        instance.transform.SetParent(transform, false);
        // Both popups are placed by scene, with one pair of positions on the map and another
        // elsewhere.
        if (GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP)
        {
            instance.transform.localPosition = new Vector3(-10, -120, 0);
        }
        else
        {
            instance.transform.localPosition = new Vector3(-286, -40, 0);
        }
        instance.transform.SetAsLastSibling();
        _popupFeather = instance.GetComponent<LivesFeatherPopup>();
        _popupFeather.InitPopup();
        _popupFeather.HideForce();

        if (GameManager.Instance.Facebook.IsLoggedIn())
        {
            prefab = Resources.Load("Prefabs/UI/match_3_main_menu/LivesAskPopup", typeof(GameObject)) as GameObject;
            instance = Instantiate(prefab, prefab.transform.position, Quaternion.identity) as GameObject;
            instance.transform.SetParent(transform, false);
            if (GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP)
            {
                instance.transform.localPosition = new Vector3(-10, -240, 0);
            }
            else
            {
                instance.transform.localPosition = new Vector3(-286, -160, 0);
            }
            instance.transform.SetAsLastSibling();
            _popupAskLives = instance.GetComponent<LivesAskPopup>();
            _popupAskLives.InitPopup();
            _popupAskLives.HideForce();
        }

        if (_needTimerUpdate == true)
        {
            TimeSpan elapsedTimeForLivesCounter = GetElapsedTimeForLivesCounter();
            // The cast applies to TotalMinutes before the division, so 75 elapsed minutes give 75
            // / 30 = 2 lives.
            int livesCount = (int)elapsedTimeForLivesCounter.TotalMinutes / MINUTES_FOR_NEW_LIFE;
            if (livesCount > 0)
            {
                userData.Lives = Mathf.Min(Consts.MAX_LIVES_COUNT, userData.Lives + livesCount);
                _needTimerUpdate = userData.Lives < Consts.MAX_LIVES_COUNT;
                if (_needTimerUpdate)
                {
                    // Moving the start by only the periods used keeps the remainder: after 75
                    // minutes the start moves 60 minutes ahead, leaving 15 minutes into the next
                    // period.
                    long time = livesCount * MINUTES_FOR_NEW_LIFE;
                    userData.LivesStartCounterTime += time * TimeSpan.TicksPerMinute;
                }
                else
                {
                    PlusButton.SetActive(false);
                }
            }
        }
        else
        {
            PlusButton.SetActive(false);
        }

        SetCount(userData.Lives);
    }
    
    private void SetCount(int count)
    {
        _count = count;
        _countText.text = count.ToString();
        UpdateText();
    }

    private void UpdateText()
    {
        if (_count >= Consts.MAX_LIVES_COUNT)
        {
            _descriptionText.text = Localer.GetText("Full");
        }
        else
        {
            UpdateTimer();
        }
    }

    private TimeSpan GetElapsedTimeForLivesCounter()
    {
        long delta = DateTime.Now.Ticks - GameManager.Instance.Settings.User.LivesStartCounterTime;
        return new TimeSpan(delta);
    }

    private void UpdateTimer()
    {
        TimeSpan elapsedTime = GetElapsedTimeForLivesCounter();
        // TimeSpan.Seconds is the 0-59 part, so the text changes once per elapsed second rather
        // than every frame.
        if (elapsedTime.Seconds != _lastSeconds)
        {
            _lastSeconds = elapsedTime.Seconds;
            TimeSpan newTime = new TimeSpan(0, MINUTES_FOR_NEW_LIFE, 0);
            newTime = newTime - elapsedTime;
            _descriptionText.text = string.Format("{0:00}:{1:00}", newTime.Minutes, newTime.Seconds);
            // Once 30 minutes have passed, newTime is zero or negative; for example, 31:10 elapsed
            // gives Minutes -1 and Seconds -10.
            if (newTime.Minutes <= 0 && newTime.Seconds <= 0)
            {
                UserData user = GameManager.Instance.Settings.User;
                // At least one life is earned, and a gap of 65 minutes earns 2. Only as many as
                // fit under the maximum are added, but the start time still advances by every
                // earned period.
                int earned = Mathf.Max(1, (int)elapsedTime.TotalMinutes / MINUTES_FOR_NEW_LIFE);
                int added = Mathf.Min(earned, Consts.MAX_LIVES_COUNT - user.Lives);
                user.Lives += added;
                MelvedexAnalyticsWrapper.AddResource("Live", added, "TimedRestoreLive", "LiveReward");
                user.LivesStartCounterTime += (long)earned * MINUTES_FOR_NEW_LIFE * TimeSpan.TicksPerMinute;
                GameManager.Instance.EventManager.CallOnLivesCountChangedEvent(new EventData("OnLivesCountChangedEvent"));
                // The change event refreshes the text and button through OnLivesCountChanged,
                // which sets _effectCount from event data with no "EffectText"; assigning it after
                // the call keeps the amount for the next Update.
                _effectCount = added;
            }
        }
    }

    private void ShowEffect(int amount = 1)
    {
        // Clearing first makes Update play the effect once per change.
        _effectCount = 0;
        MusicManager.playSound("rewarding_chime_2");
        GameObject instance = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        HeartDockPlusPopup popup = instance.GetComponent<HeartDockPlusPopup>();
        popup.SetAmount(amount);
        popup.StartAnimation();
        instance.transform.SetParent(this.transform, false);
        instance.transform.localPosition = new Vector3(-45, -10, 0);
        instance.transform.SetAsLastSibling();
    }

    //--------------------------------------
    //  Actions
    //--------------------------------------

    public void PlusButtonOnClick()
    {
        // The button toggles each existing popup independently, so both can be open together.
        if (_popupAskLives != null)
        {
            if (_popupAskLives.IsShowing)
            {
                _popupAskLives.HidePopup();
            }
            else
            {
                _popupAskLives.ShowPopup();
            }
        }
        if (_popupFeather != null)
        {
            if (_popupFeather.IsShowing)
            {
                _popupFeather.HidePopup();
            }
            else
            {
                _popupFeather.ShowPopup();
            }
        }
    }

}
