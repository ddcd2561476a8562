/*
 * Runs the end-of-level results sequence. OpenForm resets the labels, picks the star count, fills
 * the leaderboard and starts StartAnimatingStatistic. That coroutine counts the resources up,
 * drains the moves counter into bonus points, applies badge points and rewards, saves, and then
 * reveals the OK button. Update watches for a held mouse button and sets _skippedAnimation, which
 * WaitOrSkip checks to cut each wait short. ReInit caches every child widget by path; Start calls
 * it before the window is hidden, so it must run before OpenForm. Score changes go out as
 * OnAddScorePoints events, and each is followed by a leaderboard refresh from
 * _data.Scores.StarPoints.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StatisticWindowUIController : BaseUIController {

	private const float DELAY_TIME = 1f;
	/// <summary>
	/// Time per remaining move for the drain tween; StartAnimatingStatistic switches to
	/// MIN_EXTRA_MOVE_TIME when the total would exceed one second.
	/// </summary>
	private const float EXTRA_MOVE_TIME = 0.12f;
	private const float MIN_EXTRA_MOVE_TIME = 0.04f;
	private const int MIN_EXTRA_MOVE_RATE = 7;
	
	public Object BadgeCompletePrefab;
	public Object PopupPrefab;
	
	private Text[] _resourcesCounters;
	private LeaderBoardList _leaderBoard;
	private StarsController _starsController;
	private GameObject _badge;
	private GameObject _badgeIcon;
	private Text _levelNameText;
	private Text _chestsCountText;
	private Text _veinsCountText;
	private Text _rocksCountText;
	private Text _tilesCountText;
	private Text _cratesCountText;
	private Text _movesLeftCountText;
	private GameObject _serverStatBtn;
	private GameObject _okBtn;

	private MatchBoardData _data;
	/// <summary>
	/// Update sets this when the mouse is pressed and WaitOrSkip reads it; each animation run
	/// resets it.
	/// </summary>
	private bool _skippedAnimation = false;
	private ZActionWorker _worker;
	/// <summary>
	/// Only the moves tween's completion callback sets this; it tells the coroutine whether the
	/// tween still needs cancelling.
	/// </summary>
	private bool _movePointsAdded = false;
	public PopupTrigger _popupTrigger;
	GameObject _buttonYes;
	Transform _additionalFon;
	/// <summary>
	/// Keeps ButtonYesOnClick inert from OpenForm until ShowButton runs.
	/// </summary>
	private bool _canClose;

	protected override void Awake() 
	{
		_worker = new ZActionWorker();
		// Both handlers write to _serverStatBtn, which ReInit caches; OnDestroy removes them so a
		// destroyed window is not called back.
		EventManager.OnStatisticSendOk += OnStatisticSendOk;
		EventManager.OnStatisticSendFail += OnStatisticSendFail;
	}
	
	protected override void OnDestroy() {
		EventManager.OnStatisticSendOk -= OnStatisticSendOk;
		EventManager.OnStatisticSendFail -= OnStatisticSendFail;
	}
	
	private void OnStatisticSendOk(EventData e)
	{
		_serverStatBtn.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("SendStatsOk");
	}
	
	private void OnStatisticSendFail(EventData e)
	{
		// On failure the button is re-enabled so the send can be retried, since
		// StatisticWindowSendServerButtonOnClick disabled it.
		_serverStatBtn.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("SendStatsFail");
		_serverStatBtn.GetComponent<UIButton>().Enable();
	}
	
	public override bool OpenForm(EventData e) 
	{
		TryRescale();
		_serverStatBtn.SetActive(false);
		_badgeIcon.SetActive(false);
		_buttonYes.SetActive(false);

		int currentLevelNumber = GameManager.Instance.Player.CurrentLevelNumber;
		_data = GameManager.Instance.Player.MatchBoardData;
		// Seeds the moves label with a number, because the later counter updates int.Parse this
		// text.
		UpdateMovesCounterForce(_data.MoveCount);
		_levelNameText.text = Localer.GetText("LevelName") + " " + currentLevelNumber;
		
		// Objective counters start at zero and only receive their real counts after the moves have
		// drained.
		_chestsCountText.text = "0/" + _data.BadgeStatistic.TrasureChestsTotal;
		_veinsCountText.text = "0/" + _data.BadgeStatistic.ResourceVeinsTotal;
		_rocksCountText.text = "0/" + _data.BadgeStatistic.ItemsInStonesTotal;
		_tilesCountText.text = "0/" + _data.BadgeStatistic.GroundTilesTotal;
		_cratesCountText.text = "0/" + _data.BadgeStatistic.TotalCrates;

        // Only the presence of the key matters, not its value.
        bool giveMoveBonus = e.Data.ContainsKey("giveMoveBonus");

		base.gameObject.SetActive(true);
		int starsCount = 0; 
		
		// A badge always shows the maximum stars, and GiveArtificialPoints later raises the score
		// to match.
		if(_data.BadgeStatistic.Badge) {
			starsCount = BaseMatchBoardController.MAX_STARS;
		} else {
			starsCount = CountStars(giveMoveBonus); 
		}
		_starsController.PlayStars(starsCount);
		// Index 2 of StarPointsNeeded is also the target that GiveArtificialPoints tops up to.
		_leaderBoard.Init(currentLevelNumber, _data.Scores.StarPointsNeeded[2],
			GameManager.Instance.Facebook.IsLoggedIn(), true);
		EventData events = new EventData("OnHideLevelTilesClearedNotify");
		GameManager.Instance.EventManager.CallOnHideLevelTilesClearedNotify(events);
		EventData event3 = new EventData("OnPointsCountChangedEvent");
		GameManager.Instance.EventManager.CallOnPointsCountChangedEvent(event3);
		_leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);
		// The coroutine keeps running after this method returns; the hidden OK button and
		// _canClose block leaving until ShowButton.
		StartCoroutine(StartAnimatingStatistic(giveMoveBonus));
		_serverStatBtn.SetActive(false);
		_canClose = false;
		_okBtn.SetActive( false );
		return true;
	}

	/// <summary>
	/// Yields one frame at a time until delay seconds of frame time have passed or a skip is
	/// requested, so a skip ends the wait on the next frame.
	/// </summary>
	private IEnumerator WaitOrSkip(float delay){
		float timer = 0;
		while (timer < delay && !_skippedAnimation){
			timer += Time.deltaTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// Adds the bonus for all remaining moves up front. It then walks the thresholds from the
	/// highest star down and returns the first index whose band is fully filled, plus one. Example:
	/// with StarPointsNeeded {1000, 2000, 3000} and a total of 2100, at i=2 only 100 of the 1000
	/// band is filled; at i=1 the 1100 points cap to full, so 2 is returned. Any total below the
	/// first threshold returns 0.
	/// </summary>
	private int CountStars(bool giveMoveBonus) {
		int points = _data.Scores.StarPoints + _data.MoveCount * MatchConsts.POINTS_FOR_MOVE_BONUS;
		float maxLimit = 0f;
		int countedpoints = points;
        Debug.Log("-----------"+ countedpoints);
		for (var i = BaseMatchBoardController.MAX_STARS - 1; i >= 0; i--)
		{
			points = countedpoints;
			// When the total is not positive, maxLimit keeps its previous value and points clamps
			// to 0, so no band ever counts as filled.
			if(points > 0){
				if(i > 0){
					maxLimit = GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i] - GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i - 1];
					points = points - GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i - 1];
				} else {
					maxLimit = GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[0];
				}
			}
			if(points < 0)
				points = 0;
			float fillness = 0;
			if(maxLimit >0){
				fillness = (float)points/maxLimit;
			}
			if(fillness > 1f) 
				fillness = 1f;
			fillness = 1 - fillness;
			// An exact comparison works here because fillness was capped at 1 before being
			// inverted.
			if(fillness == 0){
				return i + 1;
			}
		}
		return 0;
	}
	
	private IEnumerator StartAnimatingStatistic(bool giveMoveBonus) {
		// Clicks during this first delay have no effect, because _skippedAnimation is reset just
		// below.
		yield return new WaitForSeconds(DELAY_TIME);
		GameManager.Instance.Settings.UpdateHorseBeforeLevel();
		_movePointsAdded = false;
		_skippedAnimation = false;
		
		// The three counters tween in parallel for one second each; the wait below lets them play
		// before the moves drain.
		CreateCounterForResource(ResourceType.Food);
		CreateCounterForResource(ResourceType.Wood);
		CreateCounterForResource(ResourceType.Stone);
		yield return StartCoroutine(WaitOrSkip(DELAY_TIME));
		
		// The duration scales with the number of moves. With 10 moves, 1.2 s exceeds 1, so it
		// drops to 0.4 s and is then raised back to 1 s with a popup every 7 moves. With 30 moves
		// it becomes 1.2 s with a popup every 5. Any count under 25 ends at 1 s and 7.
		float atime = EXTRA_MOVE_TIME* _data.MoveCount;
		int movesToPopup = 1;
		if(atime > 1f) {
			atime = MIN_EXTRA_MOVE_TIME* _data.MoveCount;
			movesToPopup = 5;
		}
		if(atime < 1f) 
		{
			atime = 1f;
			movesToPopup = 7;
		}

        int popupCount = 0;
        // Drives the label from MoveCount down to 0, and each integer step that
        // UpdateMovesCounter2 sees turns the dropped moves into points. popupCount is captured by
        // both lambdas and passed by ref, so its running total carries across frames.
        LeanTween.value(_movesLeftCountText.gameObject, _data.MoveCount, 0, atime)
        .setOnUpdate((float val) =>
        {
            UpdateMovesCounter2((int)val, ref popupCount, movesToPopup);
        })
        .setOnComplete(() =>
        {
            _movePointsAdded = true;
            // Settles the label at 0; this adds nothing if the last update already showed 0,
            // because points are added only when the text changes.
            UpdateMovesCounter(0, ref popupCount, movesToPopup);
        });

		//Wait till tween end or skip
		yield return StartCoroutine(WaitOrSkip(atime));
		if(!_movePointsAdded){
			// Passing true runs the completion callback, so a skip adds the bonus for every
			// remaining move in one step.
			LeanTween.cancel(_movesLeftCountText.gameObject, true);
		}
		// Tops the score up so it agrees with the maximum stars shown for a badge.
		if(_data.BadgeStatistic.Badge && GameManager.Instance.Player.MatchBoardData.Scores.Stars<BaseMatchBoardController.MAX_STARS) {
			GiveArtificialPoints();
		}
		_chestsCountText.text = _data.BadgeStatistic.TrasureChestsOpened + "/" + _data.BadgeStatistic.TrasureChestsTotal;
		_veinsCountText.text = _data.BadgeStatistic.ResourceVeinsDepleted + "/" + _data.BadgeStatistic.ResourceVeinsTotal;
		_rocksCountText.text = _data.BadgeStatistic.ItemsInStonesCollected + "/" + _data.BadgeStatistic.ItemsInStonesTotal;
		_tilesCountText.text = _data.BadgeStatistic.GroundTilesCollected + "/" + _data.BadgeStatistic.GroundTilesTotal;
		_cratesCountText.text = _data.BadgeStatistic.ClearedCrates + "/" + _data.BadgeStatistic.TotalCrates;
		if(_data.BadgeStatistic.Badge && giveMoveBonus)
		{
			// The badge bonus is reported at the badge's own position.
			GivePoints(_badge, 250);
			_leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);
			_badgeIcon.SetActive(true);
			MusicManager.playSound("rewarding chime 55");
		}
		if(giveMoveBonus && GameManager.Instance.Player.RestoreLevelNumberAfterLevelList == 0) 
		{
			// The win is recorded only when a move bonus was requested and
			// RestoreLevelNumberAfterLevelList is 0, using the score after all the bonuses above.
			GameManager.Instance.Player.OnWinLevel(GameManager.Instance.Player.CurrentLevelNumber.ToString(), GameManager.Instance.Player.MatchBoardData.Scores.Stars,
				_data.BadgeStatistic.Badge, GameManager.Instance.Player.MatchBoardData.Scores.StarPoints);
			UpdateBadgePopoup();
		}
		yield return new WaitForSeconds(0.5f);
		TryGetRewardForBadges();
		// The save comes after the win record and the badge reward, so their changes are already
		// made; a failed save is only logged.
		GameManager.Instance.Settings.Save((success) =>
			{
				if (success == false) {
					Debug.LogError("Success=false");
				}
			}, true, false);
		if(MatchCheats.IsCheatEnabled) {
			_serverStatBtn.SetActive(true);
		}
		ShowButton();
	}

	void ShowButton()
	{
		_buttonYes.SetActive( true );
		// Alpha is zeroed before the button is activated so it fades in over 0.4 s rather than
		// appearing at once.
		CanvasGroup okButtonCanvasGroup = _okBtn.GetComponent<CanvasGroup>();
		okButtonCanvasGroup.alpha = 0.0f;
		MatchHelperTools.FadeInCanvasGroup(okButtonCanvasGroup, 0.4f );
		_okBtn.SetActive( true );
		_canClose = true;
	}
	
	private void TryGetRewardForBadges()
	{
		int neededBadgeStage = GameManager.Instance.Settings.User.BadgesStage;
		// A stage past the end of XMLbadgesData means every reward has been claimed, so only the
		// popup is refreshed.
		if( neededBadgeStage >= GameManager.Instance.GameData.XMLbadgesData.Count )
		{
			UpdateBadgePopoup();
			return;
		}
		// Each entry holds the badges needed in x and the gold reward in y. Example: stage 2 with
		// entry (10, 50) and 12 badges grants 50 gold and moves to stage 3. Only one stage
		// advances per call, even if the badges would cover more.
		Vector2 needed = GameManager.Instance.GameData.XMLbadgesData[neededBadgeStage];
		int neededBadges = (int)needed.x;
		int goldReward = (int)needed.y;
		if( GameManager.Instance.Settings.User.Badges >= neededBadges )
		{
			// The gold is granted immediately; only the animation waits half a second.
			LeanTween.delayedCall(0.5f, () =>
            {
                BadgeCompleteAnimation(goldReward);
            });
			GameManager.Instance.Settings.User.AddGoldWithoutMessage(goldReward);
			GameManager.Instance.Settings.User.BadgesStage = neededBadgeStage + 1;
		}
		UpdateBadgePopoup();
		if( MatchCheats.IsCheatEnabled )
		{
			_serverStatBtn.GetComponent<Button>().interactable = true;
		}		
	}
	
	private void BadgeCompleteAnimation(int amount)
	{
		GameObject gridenView = Instantiate(BadgeCompletePrefab, transform.position, transform.rotation) as GameObject;
		gridenView.transform.SetParent(transform, false);
		// Placed 0.2 world units above the badge icon, after parenting with worldPositionStays set
		// to false.
		gridenView.transform.position = _badgeIcon.transform.position+new Vector3(0,0.2f,0);
		gridenView.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);
		GameManager.Instance.Settings.User.AddGold(0);
	}
	
	private void CreateCounterForResource(ResourceType res) 
	{
        // Counts from 0 up to the amount gained this level, over one second. The array is indexed
        // by the enum value, so Food, Wood and Stone must map to 0, 1 and 2, the order ReInit
        // fills it in.
        LeanTween.value(_resourcesCounters[(int)res].gameObject, 0f, _data.CollectedResources[res] - _data.StartResources[res], 1f)
        .setOnUpdate((float val) =>
        {
            string oldResult = _resourcesCounters[(int)res].text;
            string newResult = ((int)val).ToString();
            // The sound plays only when the displayed integer changes, not on every tween frame.
            if (oldResult != newResult)
            {
                _resourcesCounters[(int)res].text = newResult;
                MusicManager.playSingleSound("level_summary_counting");
            }
        });
	}

	private void GivePoints( GameObject gameObject, int points )
	{
		EventData eventData = new EventData( "OnAddScorePoints" );
		RectTransform myRectTransform = gameObject.GetComponent<RectTransform>();
		
		// Treats the anchored position as centre-origin and converts it to a top-left origin on
		// the design resolution. With a 1000 by 800 design size, anchored (100, 50) becomes (600,
		// 350).
		eventData.Data[ "x" ] = ( int )( myRectTransform.anchoredPosition.x + UIConsts.DESIGN_RESOLUTION.x / 2.0f );
		eventData.Data[ "y" ] = ( int )( UIConsts.DESIGN_RESOLUTION.y / 2.0f - myRectTransform.anchoredPosition.y );
		eventData.Data[ "points" ] = points;
		eventData.Data[ "dontneedanim" ] = true;
		GameManager.Instance.EventManager.CallOnAddScorePoints( eventData );
	}

	private void GiveArtificialPoints()
	{
		// The points needed to reach StarPointsNeeded[2], plus a random 0 to 49, since the int
		// overload of Random.Range excludes its upper bound. Example: 3000 needed with 2600 scored
		// gives 400 to 449.
		int plusPoints = GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[2]
			- _data.Scores.StarPoints + Random.Range( 0, 50) ;
		EventData eventData = new EventData( "OnAddScorePoints" );
		eventData.Data[ "dontneedanim" ] = true;
		eventData.Data[ "x" ] = 0;
		eventData.Data[ "y" ] = 0;
		eventData.Data[ "points" ] = plusPoints;
		GameManager.Instance.EventManager.CallOnAddScorePoints( eventData );
	}

	// Use this for initialization
	void Start () 
	{		
		// The prefabs load before ReInit because ReInit hands PopupPrefab to the PopupTrigger it
		// adds; the window then stays hidden until OpenForm.
		BadgeCompletePrefab = Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof(GameObject)) as GameObject;
		PopupPrefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
		ReInit();
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		_worker.UpdateActions(Time.deltaTime);
		// Holding the left button sets the flag once, and it stays set until
		// StartAnimatingStatistic resets it.
		if (_skippedAnimation == false && Input.GetMouseButton(0)) {
			_skippedAnimation = true;
		}
	}
	
	public void ButtonYesOnClick()
	{
		// Ignored until ShowButton has run.
		if(!_canClose)
			return;
		if(!Consts.SWITCH_MUSIC_IN_START)
		{
		    MusicManager.PlayMapTrack();
		}
		GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
	}
	
	public void StatisticWindowSendServerButtonOnClick()
	{
		// Stays disabled until a send result arrives; only the failure handler re-enables it.
		_serverStatBtn.GetComponent<UIButton>().Disable();
		MatchBoardData data = GameManager.Instance.Player.MatchBoardData;
		GameManager.Instance.ServerStatistic.SetSessionData("scores", data.Scores.StarPoints.ToString());
		GameManager.Instance.ServerStatistic.PostSessionToServer();
	}
	
	public override void ReInit()
	{
		base.ReInit();
		// Every lookup uses a fixed child path, so a missing child throws here.
		_serverStatBtn = transform.Find("StatisticWindowSendServerButton").gameObject;
		_serverStatBtn.SetActive(false);
		// _okBtn and _buttonYes both refer to the ButtonYes child.
		_okBtn = transform.Find("ButtonYes").gameObject;
		
		_serverStatBtn.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("SendStats");
		
		_badge = transform.Find("StatisticWindowBadge").gameObject;
		
		_badgeIcon = _badge.transform.Find("Badge").gameObject;
		Transform windowData = transform.Find("StatisticWindowInnerData");
		_levelNameText = windowData.Find("LevelNameText").GetComponent<Text>();
		_chestsCountText = windowData.Find("ChestsCountText").GetComponent<Text>();
		_veinsCountText = windowData.Find("VeinsCountText").GetComponent<Text>();
		_rocksCountText = windowData.Find("RocksCountText").GetComponent<Text>();
		_tilesCountText = windowData.Find("TilesCountText").GetComponent<Text>();
		_cratesCountText = windowData.Find("CratesCountText").GetComponent<Text>();
		windowData.Find("MovesLeftText").GetComponent<Text>().text = Localer.GetText("MovesLeft");
		_movesLeftCountText = windowData.Find("MovesLeftCountText").GetComponent<Text>();

		_starsController = transform.Find("StatisticWindowStars").gameObject.GetComponent<StarsController>();
		
		Transform myWindow = transform;
		// The badge gets a PopupTrigger built from PopupPrefab with the badge_rules text;
		// UpdateBadgePopoup fills in its counts.
		_popupTrigger = _badge.AddComponent<PopupTrigger>();
		_popupTrigger.SetPopupPrefab(PopupPrefab);
		_popupTrigger.SetParentForPopup( myWindow );
		_popupTrigger.SetTextId("badge_rules");
		_popupTrigger.enabled = true;
		UpdateBadgePopoup();
		
		// This order matches the ResourceType casts used in CreateCounterForResource.
		_resourcesCounters = new Text[3];
		
		_resourcesCounters[0] = windowData.Find("FoodCounter").GetComponent<Text>();
		_resourcesCounters[1] = windowData.Find("WoodCounter").GetComponent<Text>();
		_resourcesCounters[2] = windowData.Find("StoneCounter").GetComponent<Text>();
		_resourcesCounters[0].text = "0";
		_resourcesCounters[1].text = "0";
		_resourcesCounters[2].text = "0";
		
		_leaderBoard = transform.Find("LeaderBoardList").GetComponent<LeaderBoardList>();
		
		_buttonYes = transform.Find("ButtonYes").gameObject;
		
		_additionalFon = transform.Find("StatisticWindowFon/AdditionalFon");
		// The extra background is shown only when the player is logged in to Facebook.
		_additionalFon.gameObject.SetActive(GameManager.Instance.Facebook.IsLoggedIn());
	}

	private void UpdateBadgePopoup()
	{
		// Past the last stage the popup is hidden and its trigger disabled.
		if(GameManager.Instance.GameData.XMLbadgesData.Count <= GameManager.Instance.Settings.User.BadgesStage )
		{
			_popupTrigger.GetPopupScript().HidePopup();
			_popupTrigger.enabled = false;
			return;
		}
		Transform popupTr = _popupTrigger.GetPopupScript().transform;
		popupTr.Find("CountText").GetComponent<Text>().text = GameManager.Instance.Settings.User.Badges.ToString();
		string neededText = Localer.GetText("BadgesNeeded");
		Vector2 needed = GameManager.Instance.GameData.XMLbadgesData[GameManager.Instance.Settings.User.BadgesStage];
		int neededBadges = (int)needed.x;
		int goldReward = (int)needed.y;
		// The {0} in the localized text is replaced with the badge count needed for the current
		// stage.
		neededText = neededText.Replace("{0}", neededBadges.ToString());
		popupTr.Find("NeededText").GetComponent<Text>().text = neededText;
		
		popupTr.Find("RewardAmount").GetComponent<Text>().text = goldReward.ToString();
	}

	private void UpdateMovesCounterForce(int counter) 
	{
		string newResult = counter.ToString();
		_movesLeftCountText.text = newResult;
	}
	
	/// <summary>
	/// Acts only when the label text changes. diff is the number of moves dropped since the last
	/// shown value; it can exceed 1 when a frame skips numbers or on a skip, and all of those moves
	/// become points at once. popupCount accumulates dropped moves, and each time it reaches
	/// movesToPopup one addition carries a visible popup and movesToPopup is subtracted. Example:
	/// with movesToPopup 7, popupCount 5 and diff 3, the total is 8, so a popup shows and 1 carries
	/// over.
	/// </summary>
	private void UpdateMovesCounter(int counter, ref int popupCount, int movesToPopup) 
	{
		string oldResult = _movesLeftCountText.text;
		string newResult = counter.ToString();
		
		if (oldResult != newResult) {
			_movesLeftCountText.text = newResult;
			
			MusicManager.playSingleSound("level_summary_counting");
			
			int diff = int.Parse(oldResult) - counter;
			popupCount += diff;
			if(popupCount >= movesToPopup) 
			{
				AddScorePoints(diff * MatchConsts.POINTS_FOR_MOVE_BONUS,false);
				popupCount -= movesToPopup;
			} 
			else 
			{
				AddScorePoints(diff * MatchConsts.POINTS_FOR_MOVE_BONUS,true);
			}
			// Broadcasts the new count as text only.
			EventData e = new EventData("OnChangeMovesEvent");
			e.Data[ "textonly" ] = true;
			e.Data[ "count" ] = newResult;
			GameManager.Instance.EventManager.CallOnChangeMovesEvent(e);
		}
	}
	
	/// <summary>
	/// Uses the same bookkeeping as UpdateMovesCounter, but reports through AddScorePoints2 so the
	/// popups appear at the moves label.
	/// </summary>
	private void UpdateMovesCounter2(int counter, ref int popupCount, int movesToPopup)
	{
		string oldResult = _movesLeftCountText.text; 
		string newResult = counter.ToString();

		if (oldResult != newResult) { 
			_movesLeftCountText.text = newResult;
			MusicManager.playSingleSound("level_summary_counting");
			
			int diff = int.Parse(oldResult) - counter;
			popupCount += diff;
			if(popupCount >= movesToPopup) 
			{
				AddScorePoints2(diff * MatchConsts.POINTS_FOR_MOVE_BONUS,false);
				popupCount -= movesToPopup;
			} 
			else 
			{
				AddScorePoints2(diff * MatchConsts.POINTS_FOR_MOVE_BONUS,true);
			}

			EventData e = new EventData("OnChangeMovesEvent");
			e.Data[ "textonly" ] = true;
			e.Data[ "count" ] = newResult;
			GameManager.Instance.EventManager.CallOnChangeMovesEvent(e);
		}
	}
	
	/// <summary>
	/// Always sends dontneedanim, from the origin position; popup text is added only when an
	/// animation is wanted.
	/// </summary>
	public void AddScorePoints(int points, bool dontNeedAnim)
	{
		Vector3 localPos = Vector3.zero;	
		
		Vector3 pos = localPos;

		EventData e = new EventData( "OnAddScorePoints" );
		
		e.Data[ "x" ] = (int)pos.x;
		e.Data[ "y" ] = (int)pos.y;
		e.Data["points"] = points;
		e.Data[ "useOffset" ] = false;
		if(!dontNeedAnim)
		{
			e.Data ["popuptext"] = "+"+MatchConsts.POINTS_FOR_MOVE_BONUS.ToString();
		}
		e.Data ["dontneedanim"] = true;
		GameManager.Instance.EventManager.CallOnAddScorePoints( e );
		_leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);
	}
	
	/// <summary>
	/// Anchors the popup to the moves label's local position within its parent and sets force;
	/// dontneedanim is sent only when no popup text is.
	/// </summary>
	public void AddScorePoints2(int points, bool dontNeedAnim)
	{
		Vector3 localPos = _movesLeftCountText.transform.localPosition;	
		
		EventData e = new EventData( "OnAddScorePoints" );
		e.Data[ "x" ] = (int)localPos.x;
		e.Data[ "y" ] = (int)localPos.y;
		e.Data["points"] = points;
		e.Data[ "useOffset" ] = false;
		e.Data["force"] = true;
		e.Data[ "transform" ] = _movesLeftCountText.transform.parent;
		{
			if(!dontNeedAnim)
			{
				e.Data ["popuptext"] = "+"+MatchConsts.POINTS_FOR_MOVE_BONUS.ToString();
			} else {
				e.Data ["dontneedanim"] = true;
			}
		}
		GameManager.Instance.EventManager.CallOnAddScorePoints( e );
		_leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);
	}
	
	/// <summary>
	/// Scales local units by 100, shifts x by half the design width and mirrors y about half the
	/// design height. With a 1000 by 800 design size, local (1, 2) gives (600, 200).
	/// </summary>
	public Vector3 ConvertPositionFromLocalToScreenSpace(Vector3 localPos)
	{
		Vector3 result = localPos*100;
		result.x += UIConsts.DESIGN_RESOLUTION.x / 2.0f;
		result.y = Mathf.Abs(-UIConsts.DESIGN_RESOLUTION.y / 2.0f + result.y);
		return result; 
	}
	
	private void ReinitTabsDescription()
	{
	}
}
