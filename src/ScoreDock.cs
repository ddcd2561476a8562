/*
 * Shows the level score in a match-3 UI, animating a counter and star progress bars as points
 * arrive through global events. Awake subscribes the handlers and loads the popup prefabs, and
 * Start calls TryInit, which retries every half second until the board data is ready and then
 * resets stars and popup triggers. OnAddScorePoints adds points to the shared StarPoints total
 * held by GameManager, records the star count there, and spawns a rising text popup plus a
 * particle that follows a spline driven by _worker in Update. SetPoints tweens the shown number
 * from _currentCount toward the total, and SetPointsForce redraws the text and star masks at each
 * step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreDock : MonoBehaviour
{
	/// <summary>
	/// Seconds of counter tween per point of difference, capped by MAX_TIME in SetPoints: a jump of
	/// 10 points takes 0.7 s, and any jump of 22 or more points takes the full 1.5 s.
	/// </summary>
	private const float CHANGE_SPEED = 0.07f;
	private const float MAX_TIME = 1.5f;
	static Vector3 POINTS_POPUP_ANIM_END_OFFSET = new Vector3(0, 100, 0);
	static Vector3 DOUBLE_POINTS_OFFSET = new Vector3(0, 30, 0);

	public GameObject EffectPrefab;
	private Text _pointsText;
	/// <summary>
	/// _count is the target total set by SetPoints, while _currentCount is the value last drawn by
	/// SetPointsForce, which the next tween starts from.
	/// </summary>
	private int _count;
	private int _currentCount;
	public List<GameObject> Masks;
	public List<GameObject> Stars;
	public List<GameObject> Glows;
	public List<GameObject> Lines;
	/// <summary>
	/// Full mask width for each star, indexed like Stars; LinesStarsWidths gives the x of that
	/// star's progress line when its segment is full, and UpdateStar scales both by the fill
	/// fraction.
	/// </summary>
	public List<float> StarsWidths;
	public List<float> LinesStarsWidths;

	public List<bool> StarsObtained { get; set; }

	public GameObject CaveLevelTextPrefab;

	public List<PopupTrigger> PopupTriggers { get; set; }

	GameObject _popupPrefab;
	GameObject _popupPrefabParticle;

	/// <summary>
	/// Runs the spline moves of score particles; it advances only in Update, so particles stand
	/// still while this object is inactive.
	/// </summary>
	ZActionWorker _worker;

	private void Awake()
	{
		PopupTriggers = new List<PopupTrigger>();

		_worker = new ZActionWorker();

		// These static subscriptions last until OnDestroy; OnCaveLevel removes them early by
		// calling OnDestroy directly.
		EventManager.OnPointsCountChangedEvent += OnPointsCountChanged;
		EventManager.OnAddScorePoints += OnAddScorePoints;
		EventManager.OnNeedPlusCommedationAnimEvent += OnNeedPlusCommedationAnim;
		EventManager.OnQuickRestartLevelPressed += OnQuickRestartLevelPressed;

		_popupPrefab = Resources.Load(@"Prefabs/UI/match_3_main_menu/AddScorePointsAnim", typeof(GameObject)) as GameObject;
		_popupPrefabParticle = Resources.Load(@"Prefabs/Match3/Board/Effects/ScroreTrail_particle", typeof(GameObject)) as GameObject;
	}

	private void OnDestroy()
	{
		EventManager.OnPointsCountChangedEvent -= OnPointsCountChanged;
		EventManager.OnAddScorePoints -= OnAddScorePoints;
		EventManager.OnNeedPlusCommedationAnimEvent -= OnNeedPlusCommedationAnim;
		EventManager.OnQuickRestartLevelPressed -= OnQuickRestartLevelPressed;
	}

	// MatchManager makes the new board 0.3 s after a quick restart; TryInit then waits for its data.
	void OnQuickRestartLevelPressed(EventData e)
	{
		Invoke("TryInit", 0.5f);
	}

	void OnAddScorePoints(EventData e)
	{
		// Required keys are "points", "x" and "y" as ints; "dontneedanim", "popuptext",
		// "useOffset", "transform" and "force" are optional, and for "dontneedanim" and "force"
		// only the presence of the key matters, not its value.
		int points = (int)e.Data["points"];
		bool noNeedAnim = e.Data.ContainsKey("dontneedanim");

		string popupText = string.Empty;
		if (e.Data.ContainsKey("popuptext"))
			popupText = (string)e.Data["popuptext"];

		// The int coordinates become a Vector2 widened to z = 0; with useOffset they move up by
		// DOUBLE_POINTS_OFFSET, 30 units.
		Vector3 popoupPosition = new Vector2((int)e.Data["x"], (int)e.Data["y"]);

		bool useOffset = false;
		if (e.Data.ContainsKey("useOffset"))
			useOffset = (bool)e.Data["useOffset"];
		if (useOffset)
			popoupPosition = popoupPosition + DOUBLE_POINTS_OFFSET;

		GameObject popup = null;
		Text text = null;
		GameObject textObject = null;
		if (!noNeedAnim)
		{
			// Without a "transform" key the popup is parented to this dock's grandparent, so x and
			// y are read in that object's local space; SetParent with false keeps the local values
			// instead of the world position.
			popup = Instantiate(_popupPrefab, transform.position, transform.rotation) as GameObject;
			if (e.Data.ContainsKey("transform"))
			{
				Transform customCoordinateParent = (Transform)e.Data["transform"];

				popup.transform.SetParent(customCoordinateParent, false);
				popup.transform.localPosition = popoupPosition;
			}
			else
			{
				popup.transform.SetParent(transform.parent.transform.parent, false);
				popup.transform.localPosition = popoupPosition;
			}

			textObject = popup.transform.Find("Text").gameObject;
			text = textObject.GetComponent<Text>();
			if (popupText == string.Empty)
				text.text = string.Format("+{0}", points);
			else
				text.text = popupText;

			// The text starts fully transparent; the textAlpha tweens below fade it in over 0.2 s
			// and out again after 0.75 s, just before the popup is destroyed at 1.1 s.
			Color color = text.color;
			color.a = 0.0f;
			text.color = color;
		}

		// The total is raised before either handler runs, because both read StarPoints back from
		// GameManager rather than from the event.
		Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints += points;

		UpdateStarsReal(Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);

		// With "force", running tweens on this object are cancelled and the new total is drawn at
		// once; otherwise SetPoints animates toward it.
		if (e.Data.ContainsKey("force"))
			OnPointsCountChanged2(e);
		else
			OnPointsCountChanged(e);

		if (!noNeedAnim)
		{
			LeanTween.moveLocal(popup, popoupPosition + POINTS_POPUP_ANIM_END_OFFSET, 1.0f).setEase(LeanTweenType.easeOutQuad);

			GameObject star = Instantiate(_popupPrefabParticle, transform.position, transform.rotation) as GameObject;
			star.transform.SetParent(this.gameObject.transform, false);

			// The particle is a child of this dock, so the popup point is offset by minus the
			// dock's local position; for a dock at (200, 50), a popup at (0, 0) starts the
			// particle at (-200, -50).
			popoupPosition += transform.localPosition * -1;
			star.transform.localPosition = popoupPosition;

			// Random.Range with ints excludes its upper bound, so the path name is chip_get_1,
			// chip_get_2 or chip_get_3.
			List<Vector3> path = Singleton<GameManager>.Instance.GameData.XMLSplineData["chip_get_" + Random.Range(1, 4)];
			MoveSplineAction action = new MoveSplineAction(star, path, popoupPosition, Vector3.zero, 1);
			_worker.AddParalelAction(action);
			LeanTween.textAlpha(textObject.GetComponent<RectTransform>(), 1.0f, 0.2f);
			LeanTween.textAlpha(textObject.GetComponent<RectTransform>(), 0, 0.2f).setDelay(0.75f);

			Destroy(popup, 1.1f);
			Destroy(star, 2f);
		}
	}

	void OnNeedPlusCommedationAnim(EventData e)
	{
		Vector3 popoupPosition = new Vector2((int)e.Data["x"], (int)e.Data["y"]);

		bool useOffset = false;
		if (e.Data.ContainsKey("useOffset"))
			useOffset = (bool)e.Data["useOffset"];

		// The y axis is flipped and the point is shifted by half the design resolution; with a
		// 1000×2000 design size, (100, 100) becomes (-400, 900).
		popoupPosition.y *= -1;
		popoupPosition.x -= UIConsts.DESIGN_RESOLUTION.x / 2;
		popoupPosition.y += UIConsts.DESIGN_RESOLUTION.y / 2;

		if (useOffset)
			popoupPosition = popoupPosition + DOUBLE_POINTS_OFFSET;

		GameObject _popup = Resources.Load(@"Prefabs/UI/match_3_main_menu/PlusCommedationAnim", typeof(GameObject)) as GameObject;
		GameObject popup = GameObject.Instantiate<GameObject>(_popup);

		popup.transform.SetParent(transform.parent.transform.parent, false);
		popup.transform.localPosition = popoupPosition;


		// The label shows SHIELDS_FOR_ROYAL_COMMENDATION twice, as a full "n/n" count.
		popup.transform.Find("GameObject").Find("Text").GetComponent<Text>().text = MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION.ToString() + "/" + MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION.ToString();
		
		popup.GetComponent<PlusCommedationAnim>().PlayAnimation();
	}

	/// <summary>
	/// Unsubscribes all score events and hides the dock, then places the cave text under the same
	/// parent as the last sibling, so it draws over its siblings.
	/// </summary>
	public void OnCaveLevel()
	{
		OnDestroy(); //Здесь, потому, что дёргается очень много ивентов счёта
		gameObject.SetActive(false);

		var caveLevelText = (GameObject)Object.Instantiate(CaveLevelTextPrefab, CaveLevelTextPrefab.transform.position, Quaternion.identity);
		caveLevelText.transform.SetParent(transform.parent, false);
		caveLevelText.transform.SetAsLastSibling();
	}

	void Update()
	{
		_worker.UpdateActions(Time.deltaTime);
	}

	/// <summary>
	/// Both handlers ignore the payload and read the shared total, so StarPoints has to be updated
	/// before OnPointsCountChangedEvent is raised.
	/// </summary>
	void OnPointsCountChanged(EventData e)
	{
		int count = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
		SetPoints(count);
	}

	void OnPointsCountChanged2(EventData e)
	{
		int count = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
		LeanTween.cancel(gameObject);
		SetPointsForce(count);
	}

	void TryInit()
	{
		// Retries every 0.5 s through Invoke until MatchBoardData exists and is Initialized, with
		// no limit on attempts.
		if (Singleton<GameManager>.Instance.Player.MatchBoardData != null && Singleton<GameManager>.Instance.Player.MatchBoardData.Initialized)
			Init();
		else
			Invoke("TryInit", 0.5f);
	}

	void Init()
	{
		// On a cave level the dock is hidden, but Init still continues below and resets the stars
		// and triggers.
		if (Singleton<GameManager>.Instance.Settings.LevelsInfo.ContainsKey(Singleton<GameManager>.Instance.Player.CurrentLevelNumber) &&
		    Singleton<GameManager>.Instance.Settings.LevelsInfo[Singleton<GameManager>.Instance.Player.CurrentLevelNumber].LevelType == LevelType.Cave)
		{
			OnCaveLevel();
		}

		StarsObtained = new List<bool>();

		transform.Find("ScoreText").GetComponent<Text>().text = Localer.GetText("Score");

		_pointsText = transform.Find("PointsText").GetComponent<Text>();

		ResetScores();

		// A level restored from a saved state draws its saved total at once instead of staying at
		// zero.
		if (Singleton<GameManager>.Instance.Player.MatchBoardData.RestoreLevelFromSavedState)
		{
			var points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
			SetPointsForce(points);
		}
	}

	void Start()
	{
		TryInit();
	}

	private void ResetScores()
	{
		StarsObtained.Clear();
		// Glows, Masks, Lines, StarsWidths, LinesStarsWidths and StarPointsNeeded are indexed up
		// to MAX_STARS, so each needs at least that many entries, and children SPP_0 onward must
		// exist.
		for (int i = 0; i < BaseMatchBoardController.MAX_STARS; i++)
		{
			StarsObtained.Add(false);
		}

		for (int i = 0; i < BaseMatchBoardController.MAX_STARS; i++)
		{
			Glows[i].SetActive(false);
		}

		// Stars are marked not obtained first, because UpdateStar skips obtained stars; drawing 0
		// then empties every mask.
		_count = 0;
		SetPointsForce(_count);

		PopupTriggers = new List<PopupTrigger>();
		string text = Localer.GetText("PointsNeeded");
		int needed = 0;
		for (int i = 0; i < BaseMatchBoardController.MAX_STARS; i++)
		{
			PopupTrigger trigger = transform.Find("SPP_" + i.ToString()).GetComponent<PopupTrigger>();
			PopupTriggers.Add(trigger);

			needed = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i];
			// The "{0}" in the localized text is replaced by hand with the star threshold, and the
			// localized "pts" suffix is appended.
			string newText = text.Replace("{0}", needed.ToString());
			trigger.SetText(newText + " " + Localer.GetText("pts"));
			trigger.GetPopupScript().DirectionX = 1;
			trigger.GetPopupScript().ExtraDX = 0.6f;
			trigger.GetPopupScript().DirectionY = -1;
			trigger.GetPopupScript().ExtraDY = 0;
		}
	}

	/// <summary>
	/// Draws the value immediately: it sets _currentCount, the text and every star, then raises
	/// OnScoreTextUpdatedEvent; the SetPoints tween calls this on every update, so the event fires
	/// many times during one change.
	/// </summary>
	void SetPointsForce(int points)
	{
		_currentCount = points;
		_pointsText.text = points.ToString();

		for (int i = 0; i < BaseMatchBoardController.MAX_STARS; i++)
		{
			UpdateStar(i, points);
		}

		EventData e = new EventData("OnScoreTextUpdatedEvent");
		e.Data["points"] = points;
		Singleton<GameManager>.Instance.EventManager.CallOnScoreTextUpdatedEvent(e);
	}

	void SetPoints(int count)
	{
		_count = count;
		UpdateStarsReal(count);
		GameObject c = gameObject;
		LeanTween.cancel(c);

		float delay = CHANGE_SPEED * Mathf.Abs(_count - _currentCount);
		if (delay > MAX_TIME)
			delay = MAX_TIME;

		// The tween is keyed to this gameObject, so the cancel above stops an earlier count-up
		// before it finishes; val is truncated to int on each update.
		LeanTween.value(c, _currentCount, _count, delay).setOnUpdate((float val) =>
		{
			SetPointsForce((int)val);
		});
	}

	void UpdateStarsReal(int count)
	{
		// Scans thresholds from highest to lowest and stores the first one reached as a star
		// count; with thresholds 100, 200 and 300 and a count of 250 it stores 2, and below 100 it
		// leaves Stars unchanged.
		for(int j = 2; j >= 0; j--)
		{
			if (Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[j] <= count)
			{
				Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars = j + 1;
				break;
			}
		}
	}

	/// <summary>
	/// Fills a star with the share of points inside its own segment; with thresholds 100 and 300
	/// and 200 points, star 1 gets (200 - 100) / (300 - 100) = 0.5, while star 0 uses its threshold
	/// alone. A full star is marked obtained and is not redrawn until ResetScores.
	/// </summary>
	void UpdateStar(int number, int points)
	{
		if (StarsObtained[number])
			return;

		float needed = 0;
		if (number > 0)
		{
			needed = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number] - 
				     Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number - 1];
			points = points - Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number - 1];
		}
		else
		{
			needed = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[0];
		}

		if (points < 0)
			points = 0;

		float mask = (float)points / needed;
		if (mask > 1)
			mask = 1;

		// The progress line is hidden when the segment is empty or full, and shown only for a
		// partial fill.
		if(mask == 1 || mask == 0)
		{
			Lines[number].SetActive(false);
		}
		else
		{
			Lines[number].SetActive(true);
		}

		Lines[number].transform.localPosition = new Vector3(LinesStarsWidths[number] * mask, 0, 0);

		// The value is inverted here so that 0 means full; the width below multiplies by 1 - mask,
		// which gives back the fill fraction.
		mask = 1 - mask;

		if (mask == 0)
		{
			// The sound is skipped while the user's LastLevelWinTrigger is set.
			if (!Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger)
			MusicManager.playSound("new_star_achieved");
			StarsObtained[number] = true;
			Glows[number].SetActive(true);

			CreateEffect(number);
		}

		float value = StarsWidths[number] * (1 - mask);
		Masks[number].transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value);
	}

	public void ActivateTriggers()
	{
		// An inactive dock, such as one hidden by OnCaveLevel, leaves its triggers untouched.
		if (!gameObject.activeSelf)
			return;
		if (PopupTriggers == null)
			return;

		for (int i = 0; i < PopupTriggers.Count; i++)
		{
			PopupTriggers[i].SetActive(true);
		}
	}

	public void DeactivateTriggers()
	{
		if (!gameObject.activeSelf)
			return;

		for (int i = 0; i < PopupTriggers.Count; i++)
		{
			PopupTriggers[i].SetActive(false);
		}
	}

	void CreateEffect(int starNumber)
	{
		GameObject star = Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		star.transform.SetParent(Glows[starNumber].transform);
		star.transform.localScale = new Vector3(MAX_TIME, MAX_TIME, 1);
		star.transform.localPosition = new Vector3(0, 0, 0);
		Destroy(star, 4f);

		// The star pulses to 1.1 over 0.2 s per leg, ping-ponging twice.
		LeanTween.scale(Stars[starNumber], new Vector3(1.1f, 1.1f, 1f), .2f).setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutSine);
	}
}
