/*
 * Plays the level-start banner: it fills in the level and area names, flies the texts in from the
 * right while fading them in, then flies them out to the left on a tap or after a pause. Start
 * prepares the texts and runs StartShowingSequence. Update and the sequence can both call
 * HideAnim, and _skipped lets it run only once. HideAnim also requests first-time tutorials and
 * saves the level. Shortly before the object is destroyed, it raises the power-up unlock and
 * animation-finished events.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StartLevelAnim : MonoBehaviour {

	private const float MOVE_SPEED = 0.5f;

	public Text LevelNameOutlineText;
	public Text LevelNameText;
	public Text AreaNameText;
	public Text AreaNameOutlineText;
	public CanvasGroup CanvasGroup;

	public GameObject TextsContainer;

	private bool _couldSkip;
	private bool _skipped;
	private float _moveDelta;

	private void Start() {
		_skipped = false;
		// Moving by 1.2 times the design width puts the texts fully off screen; HideAnim moves
		// them to the negative of this value.
		_moveDelta = UIConsts.DESIGN_RESOLUTION.x * 1.2f;
		CanvasGroup.alpha = 0f;
		TextsContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(_moveDelta, 0f, 0f);
		LevelNameText.text = string.Format("{0} {1}", Localer.GetText("level"), Singleton<GameManager>.Instance.Player.CurrentLevelNumber);
		LevelNameOutlineText.text = LevelNameText.text;
		string backId = string.Empty;
		int currentLevelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
		// The first range whose PointA..PointB contains the level, inclusive at both ends, names
		// the area, and later matches are ignored.
		foreach(MapLevelsBackData currBackData in Singleton<GameManager>.Instance.GameData.XMLmapData.BacksData) {
			if(currentLevelNumber >= currBackData.PointA && currentLevelNumber <= currBackData.PointB) {
				backId = currBackData.BackId;
				break;
			}
		}
		AreaNameOutlineText.text = Localer.GetText(backId);
		AreaNameText.text = AreaNameOutlineText.text;
		StartCoroutine("StartShowingSequence");
	}

	private IEnumerator StartShowingSequence() {
		// Taps are ignored until 0.7 s in, so a button already held down cannot hide the banner
		// during the fly-in.
		_couldSkip = false;
		yield return new WaitForSeconds(0.2f);
		MusicManager.playSound("level_start_text_fly_in_out");
		LeanTween.moveLocal(TextsContainer, new Vector3(0f, 0f, 0f), MOVE_SPEED).setEase(LeanTweenType.easeOutBack);
		LeanTween.value(this.gameObject, 0f, 1f, 0.25f).setOnUpdate((float val) => {
			CanvasGroup.alpha = val;
		});
		yield return new WaitForSeconds(0.5f);
		_couldSkip = true;
		// The banner hides itself 3.7 s after the sequence starts unless a tap already did.
		yield return new WaitForSeconds(3.0f);
		if(!_skipped) {
			HideAnim();
		}
	}
	
	private void Update () {
		// GetMouseButton is true on every frame the button is held, so the _skipped check keeps
		// HideAnim from running again.
		if(Input.GetMouseButton(0) && _couldSkip && !_skipped) {
			HideAnim();
		}
	}

	private void UnlockPowerUps() {
		EventData e = new EventData("OnPowerUpChangedEvent");
		e.Data["ShowUnlockAnim"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(e);

		EventData e2 = new EventData("OnStartLevelAnimationFinishedEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnStartLevelAnimationFinishedEvent(e2);
	}
	
	private void HideAnim() {
		// At 0.6 s the 0.5 s fly-out and fade have ended and Destroy at 1 s has not yet happened;
		// an Invoke due after the destroy would never fire.
		Invoke("UnlockPowerUps", 0.6f);
		MusicManager.playSound("level_start_text_fly_in_out");
		LeanTween.value(this.gameObject, 1f, 0f, 0.25f).setOnUpdate((float val) => {
			CanvasGroup.alpha = val;
		}).setDelay(0.25f);
		LeanTween.moveLocal(TextsContainer, new Vector3(-_moveDelta, 0f, 0f), 0.5f).setEase(LeanTweenType.easeInBack);
		_couldSkip = false;
		_skipped = true;
		Destroy(gameObject, 1f);

		// This chain picks at most one of the tutorials for levels 1, 3 and 2. The checks below
		// are independent, so a cave level 5 requests both 13 and 21.
		if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("1") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 1) {
			Singleton<GameManager>.Instance.ShowTutorialDelayed("1", 0.5f, false);
		} else if(Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 3) {
			if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("2")) {
				Singleton<GameManager>.Instance.ShowTutorial("2", false);
			}
		} else if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("3") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 2) {
			Singleton<GameManager>.Instance.ShowTutorialDelayed("3", 0.5f, false);
		}

		if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("7") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 9) {
			Singleton<GameManager>.Instance.ShowTutorialDelayed("7", 0.5f, false);
		}

		if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("13") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 5) {
			Singleton<GameManager>.Instance.ShowTutorialDelayed("13", 0.5f, false);
		}

		if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("21") && Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType == LevelType.Cave) {
			Singleton<GameManager>.Instance.ShowTutorialDelayed("21", 0.5f, false);
		}

		if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("27") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 7) {
			Singleton<GameManager>.Instance.ShowTutorial("27", false);
		}

		if(Singleton<GameManager>.Instance.Player.Lives < Consts.MAX_LIVES_COUNT) {
			Singleton<GameManager>.Instance.Facebook.WaitAndCheckAppRequests(true);
		}

		// The level-save event is raised before the settings save; a failed save is only logged.
		EventData eData = new EventData("OnNeedSaveLevelEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnNeedSaveLevelEvent(eData);
		Singleton<GameManager>.Instance.Settings.Save((bool success) => {
			if(!success) {
				Debug.LogError("Success=false");
			}
		}, false, false);
	}
}
