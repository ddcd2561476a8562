/*
 * Shows the leaderboard form for the current level. Start shrinks the background when Facebook is
 * not logged in, caches the LeaderBoardList and deactivates the object, so it must run before
 * OpenForm uses the list. OpenForm fills the list and marks the form active half a second later.
 * Update refills the list whenever the player's star points change, and Show slides the form in.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIController for "LeaderBoard" Form
/// </summary>
public class LeaderboardUIController : BaseUIController
{
    private LeaderBoardList _leaderBoard;

    private MatchBoardData _data;

    private int _points;

    public override bool OpenForm(EventData e)
    {
        TryRescale();
        // A form that is already active refuses to reopen and returns false.
        if (Active)
        {
            return false;
        }

        int level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;

        _data = Singleton<GameManager>.Instance.Player.MatchBoardData;
        // Caching the points lets Update detect later changes.
        _points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;

        // обновляем лидерборд
        _leaderBoard.Init(level, _data.Scores.StarPointsNeeded[2], true, true);

        // Active turns true 0.5 s after opening, through a by-name Invoke.
        Invoke("SetActiveUI", 0.5f);
        return true;
    }

    private void SetActiveUI()
    {
        Active = true;
    }

    void Start()
    {

        if (!Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
        {
            RectTransform tr = transform.FindChild("LeaderboardWindowFon").GetComponent<RectTransform>();
            // Narrows the window by 60 units when the player is not logged in.
            tr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tr.sizeDelta.x-60f);
        }

        ReInit();
        ClickOutside = true;
        _leaderBoard = transform.Find("LeaderBoardList").GetComponent<LeaderBoardList>();
        _leaderBoard.SetNeedRepaint();
        gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {
        UpdateInput();    // обрабатываем ввод
        // Refills only when the points change, not every frame.
        if (_points != Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints)
        {
            _points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
            _leaderBoard.Refill(true);
        }
    }

    // показываем форму
    public override void Show()
    {
        Reset();

        Invoke("PlaySound", 0.1f);

        // Snaps to the start position before tweening toward the stop position.
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
        LeanTween.value(gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME)
                 .setEase(UIConsts.SHOW_EASE)
                 .setDelay(UIConsts.SHOW_DELAY_TIME)
                 .setOnUpdate(delegate(Vector3 val)
                 {
                     gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
                 });
    }

    private void PlaySound()
    {
        MusicManager.playSound("menu_slide_in");
    }
}
