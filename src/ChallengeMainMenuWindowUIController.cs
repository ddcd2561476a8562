/*
 * Controls the challenge level's in-game menu bar. The menu button requests the options form, and
 * the restart button sends a quick-restart event and then locks itself for 1.5 seconds. The
 * level-select button is shown only while cheats are enabled. ReInit finds the buttons by child
 * name, pins the menu button near the top-left corner and starts the restart lock. Update makes
 * the level-select button follow the cheat flag each frame, and Show and Hide move the bar between
 * the stop and start positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMainMenuWindowUIController : BaseUIController {
    private GameObject _intro;
    private GameObject _homeButton;
    private GameObject _levelSelectButton;
    private Button _restartButton;

    void Start()
    {
        ReInit();
        gameObject.AddComponent<CanvasGroup>();
		// Music starts here only when this constant is set; otherwise PlayLevel in the play window
		// starts the match tracks.
		if (Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMatch3Tracks ();
		}
    }

    public void ButtonMenuOnClick()
    {
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
        e.Data["scene"] = "match3";
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    public override void Show()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
    }

    public override void Hide()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }

    public void BlockRestartButton()
    {
        _restartButton.interactable = false;
        // Invoke re-enables the button by method name after 1.5 seconds, so repeated presses
        // cannot queue several restarts.
        Invoke("EnableRestartButton", 1.5f);
    }

    private void RestartCLButtonOnClick()
    {
        EventData e = new EventData("OnQuickRestartLevelPressed");
        Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(e);
        BlockRestartButton();
    }

    private void EnableRestartButton()
    {
        _restartButton.interactable = true;
    }

    public override void ReInit()
    {
        base.ReInit();
        GameObject golevel = transform.Find("ButtonSelectLevel").gameObject;
        _levelSelectButton = golevel;
        // Stays hidden until Update sees cheats enabled.
        _levelSelectButton.SetActive(false);

        _homeButton = transform.Find("ButtonMenu").gameObject;
        RectTransform homeRect = _homeButton.GetComponent<RectTransform>();
        if (_homeButton != null && homeRect != null)
        {
            // Anchors to the top-left corner, then offsets right by the button's width plus 10 and
            // down by half its height plus 10; a 100 by 60 button sits at (110, -40).
            homeRect.anchorMin = Vector2.up;
            homeRect.anchorMax = Vector2.up;
            homeRect.anchoredPosition = new Vector2(homeRect.rect.width + 10, -(homeRect.rect.height / 2 + 10));
        }

        _restartButton = transform.Find("RestartCLButton").gameObject.GetComponent<Button>();

        // Restart starts locked on every ReInit, so it cannot be pressed in the first 1.5 seconds.
        BlockRestartButton();
    }

    public void ButtonSelectLevelOnClick()
    {
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
    }

    protected override void Awake()
    {
        base.Awake();
        // Cleared here so Update does nothing until ReInit, called from Start, finds the button.
        _levelSelectButton = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void Update()
    {
        // Checking every frame lets cheats toggled at runtime show or hide the button; the
        // activeSelf checks skip redundant SetActive calls.
        if (MatchCheats.IsCheatEnabled && _levelSelectButton != null)
        {
            if (!_levelSelectButton.activeSelf)
            {
                _levelSelectButton.SetActive(true);
            }
        }
        if (!MatchCheats.IsCheatEnabled && _levelSelectButton != null)
        {
            if (_levelSelectButton.activeSelf)
            {
                _levelSelectButton.SetActive(false);
            }
        }
    }
}
