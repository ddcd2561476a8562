/*
 * Drives a dock of six power-up slots (Boots, Bomb, Lightning, Tornado, Morningstar, Fire) in the
 * match-3 screen. Each slot shows its main button, counter, empty placeholder, add button and lock
 * in one of three layouts, chosen from the user's unlock state and the player's counter. Static
 * EventManager events that this component subscribes to route clicks, drags, drops and uses to
 * GameManager events, so each action flows out as an event and returns as a handler call. A
 * toggled "arrows" mode sends clicks to a free power-up granted from a full potion meter instead
 * of the normal use or buy path. A small state machine in a static field drives the bomb tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every slot is five child objects found by name in Start: an empty placeholder, the main button,
/// a counter holding a "LabelCount" Text, an add button and a lock. The Set*PowerUpButton helpers
/// switch among the three layouts of these five.
/// </summary>
public class PowerUpsDock : MonoBehaviour
{
    /// <summary>
    /// Selection highlight object; it is hidden in Start and again whenever the selection is
    /// cleared.
    /// </summary>
    public GameObject Selector;
    /// <summary>
    /// Spawned over a button when a power-up comes from the meter; it must have a child named
    /// "Text", which AddPowerupFromMeter looks up with Find.
    /// </summary>
    public GameObject PlusPowerUpPrefab;
    private GameObject _PowerUpJumpEmpty;
    private GameObject _PowerUpJump;
    private GameObject _PowerUpJumpCounter;
    /// <summary>
    /// The counter text also stores state: CheckPowerUpBtnState parses it back to an int to choose
    /// the layout, so it must always hold a number.
    /// </summary>
    private Text _PowerUpJumpCounterLabelCount;
    private GameObject _PowerUpJumpAdd;
    private GameObject _PowerUpJumpLock;

    private GameObject _PowerUpBombEmpty;
    private GameObject _PowerUpBomb;
    private GameObject _PowerUpBombCounter;
    private Text _PowerUpBombCounterLabelCount;
    private GameObject _PowerUpBombAdd;
    private GameObject _PowerUpBombLock;

    private GameObject _PowerUpLightningEmpty;
    private GameObject _PowerUpLightning;
    private GameObject _PowerUpLightingCounter;
    private Text _PowerUpLightingCounterLabelCount;
    private GameObject _PowerUpLightingAdd;
    private GameObject _PowerUpLightingLock;

    private GameObject _PowerUpTornadoEmpty;
    private GameObject _PowerUpTornado;
    private GameObject _PowerUpTornadoCounter;
    private Text _PowerUpTornadoCounterLabelCount;
    private GameObject _PowerUpTornadoAdd;
    private GameObject _PowerUpTornadoLock;

    private GameObject _PowerUpMorningstarEmpty;
    private GameObject _PowerUpMorningstar;
    private GameObject _PowerUpMorningCounter;
    private Text _PowerUpMorningCounterLabelCount;
    private GameObject _PowerUpMorningAdd;
    private GameObject _PowerUpMorningLock;


    private GameObject _PowerUpFireEmpty;
    private GameObject _PowerUpFire;
    private GameObject _PowerUpFireCounter;
    private Text _PowerUpFireCounterLabelCount;
    private GameObject _PowerUpFireAdd;
    private GameObject _PowerUpFireLock;

    /// <summary>
    /// Particle prefabs loaded from Resources in Start and spawned at a slot when it unlocks; the
    /// first is destroyed after 3 s, the second after 5 s.
    /// </summary>
    private GameObject _unlockEffectPrefab;
    private GameObject _unlockEffectPrefab2;

    /// <summary>
    /// None means no power-up is selected; OnAvailablePowerupButtonClicked ignores clicks while any
    /// other value is held, until UnSelectPowerup clears it.
    /// </summary>
    private GameData.PowerUpType _selectedPowerup;
    /// <summary>
    /// True while the free power-up arrows are hidden; ShowHideArrows flips it. When false, clicks
    /// on slots take a power-up from the meter instead of using or buying one.
    /// </summary>
    private bool _arrowsNotVisible;

    /// <summary>
    /// Bomb tutorial state: 0 idle, 1 waiting for the bomb click or drag, 2 clicked and waiting for
    /// the hint flow. It is static, so all instances share it, and Start sets it back to 0.
    /// </summary>
    public static int _tutor_8_state = 0;

    /// <summary>
    /// Holds exactly the six main buttons added in Start; a lookup for any other type, including
    /// None, throws KeyNotFoundException.
    /// </summary>
    private Dictionary<GameData.PowerUpType, Button> _buttonsByType;

    /// <summary>
    /// Filled by CreateArrows 0.1 s after Start, so it is null until then and ShowHideArrows needs
    /// it to exist.
    /// </summary>
    private List<CanvasGroup> _arrows;
    /// <summary>
    /// A single arrow reused by the bomb tutorials; each Show method sets its own position before
    /// fading it in.
    /// </summary>
    private CanvasGroup _arrowForTutors_8_35;

    /// <summary>
    /// The order here matters: the children must be found before Reset and OnPowerUpChangedEvent
    /// touch them, and the button map must be filled before CreateArrows walks it. The handlers
    /// subscribed in Awake also use these fields.
    /// </summary>
    void Start()
    {
        _selectedPowerup = GameData.PowerUpType.None;
        Selector.SetActive(false);

        // Hide arrows after right drag and drop is executed
        _arrowsNotVisible = true;

        // Build buttons by type map
        _buttonsByType = new Dictionary<GameData.PowerUpType, Button>();

        // HelperFunctions.GetChildGameObject finds children by name, so renaming a child in the
        // scene breaks the matching lookup here.
        _PowerUpJumpEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJumpEmpty");
        _PowerUpJump = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJump");
        _buttonsByType[GameData.PowerUpType.Boots] = _PowerUpJump.GetComponent<Button>();

        _PowerUpJumpCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJumpCounter");
        _PowerUpJumpCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpJumpCounter, "LabelCount").GetComponent<Text>();

        _PowerUpJumpAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJumpAdd");
        _PowerUpJumpLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJumpLock");


        _PowerUpBombEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombEmpty");
        _PowerUpBomb = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBomb");
		_buttonsByType[GameData.PowerUpType.Bomb] = _PowerUpBomb.GetComponent<Button>();

        _PowerUpBombCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombCounter");
        _PowerUpBombCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpBombCounter, "LabelCount").GetComponent<Text>();

        _PowerUpBombAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombAdd");
        _PowerUpBombLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombLock");

        // The Lightning slot's children are named "Lighting", so these strings must keep that
        // spelling to match the scene.
        _PowerUpLightningEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLightingEmpty");
		_PowerUpLightning = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLighting");
		_buttonsByType[GameData.PowerUpType.Lightning] = _PowerUpLightning.GetComponent<Button>();

        _PowerUpLightingCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLightingCounter");
        _PowerUpLightingCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpLightingCounter, "LabelCount").GetComponent<Text>();

        _PowerUpLightingAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLightingAdd");
        _PowerUpLightingLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLightingLock");

        _PowerUpTornadoEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornadoEmpty");
        _PowerUpTornado = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornado");
		_buttonsByType[GameData.PowerUpType.Tornado] = _PowerUpTornado.GetComponent<Button>();

        _PowerUpTornadoCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornadoCounter");
        _PowerUpTornadoCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpTornadoCounter, "LabelCount").GetComponent<Text>();

        _PowerUpTornadoAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornadoAdd");
        _PowerUpTornadoLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornadoLock");

        _PowerUpMorningstarEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningstarEmpty");
		_PowerUpMorningstar = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningstar");
		_buttonsByType[GameData.PowerUpType.Morningstar] = _PowerUpMorningstar.GetComponent<Button>();

        _PowerUpMorningCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningCounter");
        _PowerUpMorningCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpMorningCounter, "LabelCount").GetComponent<Text>();

        _PowerUpMorningAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningAdd");
        _PowerUpMorningLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningLock");

        _PowerUpFireEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFireEmpty");
		_PowerUpFire = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFire");
		_buttonsByType[GameData.PowerUpType.Fire] = _PowerUpFire.GetComponent<Button>();

        _PowerUpFireCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFireCounter");
        _PowerUpFireCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpFireCounter, "LabelCount").GetComponent<Text>();

        _PowerUpFireAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFireAdd");
        _PowerUpFireLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFireLock");

        _unlockEffectPrefab = Resources.Load<GameObject>("Prefabs/Match3/Board/Effects/Bonus_unlock_particle");
        _unlockEffectPrefab2 = Resources.Load<GameObject>("Prefabs/Match3/Board/Effects/PowerUpSlotOpen_particle");

        // Deferred by 0.01 s, so the localized text is set after this frame's Start calls have
        // run.
        Invoke("ChangeMorningstarPopupText", 0.01f);

        // Reset writes "-1" into every counter and hides all thirty objects; OnPowerUpChangedEvent
        // then writes the real counts and shows the right layout for each slot.
        Reset();
        OnPowerUpChangedEvent();

        // Arrows are built 0.1 s later from the button map and the player's unlock states; until
        // then _arrows is null.
        Invoke("CreateArrows", 0.1f);

        _tutor_8_state = 0;
    }

    /// <summary>
    /// Fills "{0}" in the localized Morningstar description with the upgrade level plus
    /// MatchConsts.MORNING_STAR_START_HIT, so upgrade level 2 shows a value 2 above the start
    /// count. The same text goes on the popups of both the main and the empty button.
    /// </summary>
    private void ChangeMorningstarPopupText()
    {
        PopupTrigger popuptrigger = _PowerUpMorningstar.GetComponent<PopupTrigger>();
        string text = Localer.GetText("Powerup_Morningstar");
        text = text.Replace("{0}", (Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + MatchConsts.MORNING_STAR_START_HIT).ToString());
        popuptrigger.SetText(text);

        popuptrigger = _PowerUpMorningstarEmpty.GetComponent<PopupTrigger>();
        popuptrigger.SetText(text);
    }

    /// <summary>
    /// The "-1" values are placeholders that can be parsed; they are replaced with real counts
    /// before any call to CheckPowerUpBtnState.
    /// </summary>
    private void Reset()
    {
        _PowerUpJumpCounterLabelCount.text = "-1";
        _PowerUpBombCounterLabelCount.text = "-1";
        _PowerUpLightingCounterLabelCount.text = "-1";
        _PowerUpTornadoCounterLabelCount.text = "-1";
        _PowerUpMorningCounterLabelCount.text = "-1";
        _PowerUpFireCounterLabelCount.text = "-1";

        _PowerUpJumpEmpty.SetActive(false);
        _PowerUpJump.SetActive(false);
        _PowerUpJumpCounter.SetActive(false);
        _PowerUpJumpAdd.SetActive(false);
        _PowerUpJumpLock.SetActive(false);
        _PowerUpBombEmpty.SetActive(false);
        _PowerUpBomb.SetActive(false);
        _PowerUpBombCounter.SetActive(false);
        _PowerUpBombAdd.SetActive(false);
        _PowerUpBombLock.SetActive(false);
        _PowerUpLightningEmpty.SetActive(false);
        _PowerUpLightning.SetActive(false);
        _PowerUpLightingCounter.SetActive(false);
        _PowerUpLightingAdd.SetActive(false);
        _PowerUpLightingLock.SetActive(false);
        _PowerUpTornadoEmpty.SetActive(false);
        _PowerUpTornado.SetActive(false);
        _PowerUpTornadoCounter.SetActive(false);
        _PowerUpTornadoAdd.SetActive(false);
        _PowerUpTornadoLock.SetActive(false);
        _PowerUpMorningstarEmpty.SetActive(false);
        _PowerUpMorningstar.SetActive(false);
        _PowerUpMorningCounter.SetActive(false);
        _PowerUpMorningAdd.SetActive(false);
        _PowerUpMorningLock.SetActive(false);
        _PowerUpFireEmpty.SetActive(false);
        _PowerUpFire.SetActive(false);
        _PowerUpFireCounter.SetActive(false);
        _PowerUpFireAdd.SetActive(false);
        _PowerUpFireLock.SetActive(false);
    }
    
    /// <summary>
    /// Owned layout: main button and counter shown, everything else hidden. The main button's popup
    /// trigger is turned off; the empty placeholder's trigger is turned off and any popup it has
    /// open is force-hidden, since the placeholder is going away.
    /// </summary>
    private void SetActivePowerUpButton(GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker)
    {
        empty.SetActive(false);
        btn.SetActive(true);
        counter.SetActive(true);
        addBtn.SetActive(false);
        locker.SetActive(false);

        btn.GetComponent<PopupTrigger>().enabled = false;

        PopupTrigger popupTrigger = empty.GetComponent<PopupTrigger>();
        if(popupTrigger)
        {
            popupTrigger.enabled = false;
			if (popupTrigger.GetPopupScript())
			{
				popupTrigger.GetPopupScript().HidePopupForce();
			}
        }
    }

    /// <summary>
    /// Unlocked but zero count: placeholder and add button shown, with the add button made
    /// interactable again in case tutorial code turned it off. The main button's popup is disabled
    /// and force-hidden; the placeholder's trigger is only disabled.
    /// </summary>
    private void SetNonActivePowerUpButton(GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker)
    {
        empty.SetActive(true);
        btn.SetActive(false);
        counter.SetActive(false);
        addBtn.SetActive(true);
        addBtn.GetComponent<Button>().interactable = true;
        locker.SetActive(false);

        PopupTrigger popupTrigger = btn.GetComponent<PopupTrigger>();
		if (popupTrigger)
		{
			popupTrigger.enabled = false;
			if (popupTrigger.GetPopupScript())
			{
				popupTrigger.GetPopupScript().HidePopupForce();
			}
		}

        popupTrigger = empty.GetComponent<PopupTrigger>();
        if (popupTrigger)
        {
            popupTrigger.enabled = false;
        }
    }

    /// <summary>
    /// Locked layout: placeholder and lock shown, add button hidden. The popup triggers of both
    /// main button and placeholder are disabled and any open popup is force-hidden.
    /// </summary>
    private void SetLockedPowerUpButton(GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker)
    {
        empty.SetActive(true);
        btn.SetActive(false);
        counter.SetActive(false);
        addBtn.SetActive(false);
        locker.SetActive(true);

		PopupTrigger popupTrigger = btn.GetComponent<PopupTrigger>();
		if (popupTrigger)
		{
			popupTrigger.enabled = false;
			if (popupTrigger.GetPopupScript())
			{
				popupTrigger.GetPopupScript().HidePopupForce();
			}
		}

		popupTrigger = empty.GetComponent<PopupTrigger>();
		if (popupTrigger)
		{
			popupTrigger.enabled = false;
			if (popupTrigger.GetPopupScript())
			{
				popupTrigger.GetPopupScript().HidePopupForce();
			}
		}
    }

    /// <summary>
    /// Chooses the layout from PowerUpsState[type]: above 0 is unlocked, then the parsed counter
    /// picks owned (count above 0) or empty. A state of -1, or 0 without couldUnlock, is shown
    /// locked. A state of 0 with couldUnlock plays the unlock animation. A state below -1 matches
    /// no branch and leaves the slot's objects as they are.
    /// </summary>
    private void CheckPowerUpBtnState(GameData.PowerUpType type, Text counterText, GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker, bool couldUnlock = false)
    {
        int state = Singleton<GameManager>.Instance.Settings.User.PowerUpsState[type];

        if (state > 0)
        {
            // Reads the count back from the label set just before in OnPowerUpChangedEvent, for
            // example "3" becomes owned and "0" becomes empty.
            if (int.Parse(counterText.text) > 0)
            {
                SetActivePowerUpButton(empty, btn, counter, addBtn, locker);
            }
            else
            {
                SetNonActivePowerUpButton(empty, btn, counter, addBtn, locker);
            }
        }
        else if (state == -1 || (state == 0 && !couldUnlock))
        {
            SetLockedPowerUpButton(empty, btn, counter, addBtn, locker);
        }
        else if (state == 0 && couldUnlock) // if all checks are OK - unlock the powerup - with animation
        {
            // The unlock writes state 1 only after the lock has faded to alpha 0 over 0.1 s. The
            // nested OnPowerUpChangedEvent call passes no event, so couldUnlock is false and the
            // slot drops into the state > 0 branch instead of animating again.
            GameObject fx = Instantiate(_unlockEffectPrefab, btn.transform.position, Quaternion.identity) as GameObject;
            fx.transform.SetParent(transform);
            LeanTween.alpha(locker, 0f, 0.1f).setOnComplete(() =>
            {
                Singleton<GameManager>.Instance.Settings.User.PowerUpsState[type] = 1;
                OnPowerUpChangedEvent();
            });

            Destroy(fx, 3f);
            MusicManager.playSound("new_power-up_unlock");

            GameObject fx2 = Instantiate(_unlockEffectPrefab2, btn.transform.position, Quaternion.identity) as GameObject;
            fx2.transform.SetParent(transform);

            Destroy(fx2, 5f);
        }
    }

    /// <summary>
    /// Counts must be written into the labels before the CheckPowerUpBtnState calls, because each
    /// of those parses its label. The unlock animation runs only when the event carries a
    /// "ShowUnlockAnim" key. Start calls this with no event.
    /// </summary>
    private void OnPowerUpChangedEvent(EventData e = null)
    {
        bool couldUnlock = (e != null && e.Data.ContainsKey("ShowUnlockAnim"));

        _PowerUpJumpCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Boots].ToString();
        _PowerUpBombCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb].ToString();
        _PowerUpLightingCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Lightning].ToString();
        _PowerUpTornadoCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Tornado].ToString();
        _PowerUpMorningCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Morningstar].ToString();
        _PowerUpFireCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Fire].ToString();

        CheckPowerUpBtnState(GameData.PowerUpType.Boots, _PowerUpJumpCounterLabelCount, _PowerUpJumpEmpty, _PowerUpJump, _PowerUpJumpCounter, _PowerUpJumpAdd, _PowerUpJumpLock, couldUnlock);
        CheckPowerUpBtnState(GameData.PowerUpType.Bomb, _PowerUpBombCounterLabelCount, _PowerUpBombEmpty, _PowerUpBomb, _PowerUpBombCounter, _PowerUpBombAdd, _PowerUpBombLock, couldUnlock);
        CheckPowerUpBtnState(GameData.PowerUpType.Lightning, _PowerUpLightingCounterLabelCount, _PowerUpLightningEmpty, _PowerUpLightning, _PowerUpLightingCounter, _PowerUpLightingAdd, _PowerUpLightingLock, couldUnlock);
        CheckPowerUpBtnState(GameData.PowerUpType.Tornado, _PowerUpTornadoCounterLabelCount, _PowerUpTornadoEmpty, _PowerUpTornado, _PowerUpTornadoCounter, _PowerUpTornadoAdd, _PowerUpTornadoLock, couldUnlock);
        CheckPowerUpBtnState(GameData.PowerUpType.Morningstar, _PowerUpMorningCounterLabelCount, _PowerUpMorningstarEmpty, _PowerUpMorningstar, _PowerUpMorningCounter, _PowerUpMorningAdd, _PowerUpMorningLock, couldUnlock);
        CheckPowerUpBtnState(GameData.PowerUpType.Fire, _PowerUpFireCounterLabelCount, _PowerUpFireEmpty, _PowerUpFire, _PowerUpFireCounter, _PowerUpFireAdd, _PowerUpFireLock, couldUnlock);
    }

    public void PowerUpJumpAddOnClick()
    {
        // The meter path needs all three conditions: arrows shown, the potion meter at
        // PowerupMetter.MAX_FILLER_VALUE or more, and none of this power-up owned. Failing any one
        // of them opens the buy window. The other five add handlers follow the same pattern.
        if (!_arrowsNotVisible &&
            Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE &&
            Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Boots] == 0)
        {
            AddPowerupFromMeter(GameData.PowerUpType.Boots);
        }
        else
        {
            OpenPowerupBuyWindow(GameData.PowerUpType.Boots);
        }
    }

    public void PowerUpBombAddOnClick()
    {

        if (!_arrowsNotVisible &&
            Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE &&
            Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] == 0)
        {
            AddPowerupFromMeter(GameData.PowerUpType.Bomb);
        }
        else
        {
            // The bomb buy path is the step the tutorial asks for, so it closes tutorial 35 and
            // its arrow before the window opens.
            Singleton<GameManager>.Instance.HideTutorial("35"); // 35
            HideArrowForTutor_8_35();
            OpenPowerupBuyWindow(GameData.PowerUpType.Bomb);
        }
    }

	public void PowerUpLightingAddOnClick()
	{
        if (!_arrowsNotVisible &&
            Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE &&
            Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Lightning] == 0)
        {
            AddPowerupFromMeter(GameData.PowerUpType.Lightning);
        }
        else
        {
            OpenPowerupBuyWindow(GameData.PowerUpType.Lightning);
        }
	}

    public void PowerUpTornadoAddOnClick()
    {

        if (!_arrowsNotVisible &&
            Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE &&
            Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Tornado] == 0)
        {
            AddPowerupFromMeter(GameData.PowerUpType.Tornado);
        }
        else
        {
            OpenPowerupBuyWindow(GameData.PowerUpType.Tornado);
        }
    }

    public void PowerUpMorningAddOnClick()
    {
        if (!_arrowsNotVisible &&
            Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE &&
            Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Morningstar] == 0)
        {
            AddPowerupFromMeter(GameData.PowerUpType.Morningstar);
        }
        else
        {
            OpenPowerupBuyWindow(GameData.PowerUpType.Morningstar);
        }
    }

    public void PowerUpFireAddOnClick()
    {

        if (!_arrowsNotVisible &&
            Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE &&
            Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Fire] == 0)
        {
            AddPowerupFromMeter(GameData.PowerUpType.Fire);
        }
        else
        {
            OpenPowerupBuyWindow(GameData.PowerUpType.Fire);
        }
    }

    /// <summary>
    /// A click on an empty placeholder does nothing unless arrows are shown and the meter is full;
    /// see OnEmptyPowerupButtonClicked.
    /// </summary>
    public void PowerUpJumpEmptyOnClick()
    {
        OnEmptyPowerupButtonClicked(GameData.PowerUpType.Boots);
    }

    public void PowerUpBombEmptyOnClick()
    {
        OnEmptyPowerupButtonClicked(GameData.PowerUpType.Bomb);
    }

    public void PowerUpLightingEmptyOnClick()
    {
        OnEmptyPowerupButtonClicked(GameData.PowerUpType.Lightning);
    }

    public void PowerUpTornadoEmptyOnClick()
    {
        OnEmptyPowerupButtonClicked(GameData.PowerUpType.Tornado);
    }

    public void PowerUpMorningstarEmptyOnClick()
    {
        OnEmptyPowerupButtonClicked(GameData.PowerUpType.Morningstar);
    }

    public void PowerUpFireEmptyOnClick()
    {
        OnEmptyPowerupButtonClicked(GameData.PowerUpType.Fire);
    }

    public void PowerUpJumpOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Boots));
    }

    public void PowerUpBombOnClick()
    {
        CheckBombPowerupTutorial();
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Bomb));
    }

    public void PowerUpTornadoOnClick()
    {
        // Keeps the Tornado button non-interactable for Tornado.Duration seconds. This runs
        // alongside the click coroutine below, which may itself disable the button.
        StartCoroutine(DisableEnableButton(_PowerUpTornado.GetComponent<Button>(), Tornado.Duration)); // disable/enable button when clicked fast - for cancel tornado
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Tornado));
    }

    public void PowerUpLightingOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Lightning));
    }

    public void PowerUpMorningstarOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Morningstar));
    }

    public void PowerUpFireOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Fire));
    }

    /// <summary>
    /// Drag handlers exist only for Bomb, Lightning, Morningstar and Fire; a drag goes through
    /// SendClickedPowerupEvent and skips the selection step used by clicks.
    /// </summary>
    public void PowerUpBombOnDragged()
    {
        CheckBombPowerupTutorial();
        OnAvailablePowerupButtonDragged(GameData.PowerUpType.Bomb);
    }

	public void PowerUpLightingOnDragged()
	{
		OnAvailablePowerupButtonDragged(GameData.PowerUpType.Lightning);
	}

    public void PowerUpMorningstarOnDragged()
    {
        OnAvailablePowerupButtonDragged(GameData.PowerUpType.Morningstar);
    }

    public void PowerUpFireOnDragged()
    {
        OnAvailablePowerupButtonDragged(GameData.PowerUpType.Fire);
    }

    /// <summary>
    /// Runs only in state 1, set by ShowArrowForTutor_8. Moving to state 2 makes
    /// OnPowerUpDropedOnFieldEvent return early, so the button stays disabled while the main menu
    /// is disabled and the tutorial hint event runs.
    /// </summary>
    private void CheckBombPowerupTutorial()
    {
        if (_tutor_8_state == 1)
        {
            _tutor_8_state = 2;

            Singleton<GameManager>.Instance.HideTutorial("8");
            HideArrowForTutor_8_35();

            GameObject formInstance = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
            Match3MainMenuWindowUIController menu = formInstance.GetComponent<Match3MainMenuWindowUIController>();
            menu.DisableMenu();

            EventData _e = new EventData("Tutor8HintEvent");
            Singleton<GameManager>.Instance.EventManager.CallTutor8HintEvent(_e);
        }
    }

    /// <summary>
    /// Coroutine that restores interactable after timeDelay seconds whatever else changed the
    /// button in the meantime.
    /// </summary>
    IEnumerator DisableEnableButton(Button btn, float timeDelay)
    {
        btn.interactable = false;
        yield return new WaitForSeconds(timeDelay);
        btn.interactable = true;
    }

    private void OnEmptyPowerupButtonClicked(GameData.PowerUpType type)
    {
        if (!_arrowsNotVisible && Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE)
        {
            AddPowerupFromMeter(type);
        }
    }

    /// <summary>
    /// The ShowHideArrows call here flips the arrows to hidden, because this path is reached only
    /// while they are shown. The event position is the button's anchored position plus the dock's.
    /// For example, a button at (40, 10) in a dock at (0, -300) sends x = 40, y = -290.
    /// </summary>
    private void AddPowerupFromMeter(GameData.PowerUpType type)
    {
        ShowHideArrows();

        Button button = _buttonsByType[type];

        RectTransform btnRecTransform = button.GetComponent<RectTransform>();
        RectTransform powerupboxRectTransform = gameObject.GetComponent<RectTransform>();

        EventData _e = new EventData("OnAddPowerUpFromMeterEvent");
        _e.Data["type"] = (int)type;
        _e.Data["x"] = btnRecTransform.anchoredPosition3D.x + powerupboxRectTransform.anchoredPosition3D.x;
        _e.Data["y"] = btnRecTransform.anchoredPosition3D.y + powerupboxRectTransform.anchoredPosition3D.y;
        Singleton<GameManager>.Instance.EventManager.CallOnAddPowerUpFromMeterEvent(_e);

        GameObject plusPowerUp = Instantiate(PlusPowerUpPrefab, button.transform.position, button.transform.rotation) as GameObject;
        plusPowerUp.transform.SetParent(button.transform, false);

        GameObject label = plusPowerUp.transform.Find("Text").gameObject;

        // The "+" label floats to the buy window's effect offset; for Bomb only half the vertical
        // distance is used.
        Vector3 finalPosition = PowerupBuyWindowUIController.BUY_POWERUP_EFFECT_DISTANCE;
        if (type == GameData.PowerUpType.Bomb)
        {
            finalPosition.y *= 0.5f;
        }

        // The move takes 1 s. The label fades in over 0.2 s and fades out from 0.75 s to 0.95 s,
        // and the object is destroyed at 1.1 s, after both tweens have ended.
        LeanTween.moveLocal(plusPowerUp, finalPosition, 1f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.textAlpha(label.GetComponent<RectTransform>(), 1f, 0.2f);
        LeanTween.textAlpha(label.GetComponent<RectTransform>(), 0f, 0.2f).setDelay(0.75f);

        Destroy(plusPowerUp, 1.1f);
    }

    /// <summary>
    /// Drag path: with arrows shown it takes a power-up from the meter instead. Otherwise it fires
    /// OnPowerUpClickedEvent straight away, with no selection step.
    /// </summary>
    private void SendClickedPowerupEvent(GameData.PowerUpType type)
    {
        if (!_arrowsNotVisible)
        {
            AddPowerupFromMeter(type);
        }
        else
        {
            // Disable powerup button to avoid multiple powerup start
            if (!Singleton<GameManager>.Instance.GameData.XMLPowerUpData[type].RunWithoutClick || type == GameData.PowerUpType.Morningstar)
            {
                Button button = _buttonsByType[type];
                button.interactable = false;
            }

            EventData _e = new EventData("OnPowerUpClickedEvent");
            _e.Data["type"] = (int)type;
            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpClickedEvent(_e);
        }
    }

    /// <summary>
    /// Clears the selection so the next click on an available button is handled.
    /// </summary>
    private void UnSelectPowerup()
    {
        Selector.SetActive(false);
        _selectedPowerup = GameData.PowerUpType.None;
    }

    /// <summary>
    /// Click path, only when nothing is selected. Power-ups that run without a click fire
    /// OnPowerUpClickedEvent and clear the selection at once. The rest disable their button, record
    /// the selection and, 0.1 s later, fire OnPowerUpSelectedEvent. The selection then stays until
    /// a drop or use event clears it.
    /// </summary>
    IEnumerator OnAvailablePowerupButtonClicked(GameData.PowerUpType type)
    {
        if (_selectedPowerup == GameData.PowerUpType.None)
        {
            if (!_arrowsNotVisible)
            {
                AddPowerupFromMeter(type);
            }
            else if (Singleton<GameManager>.Instance.GameData.XMLPowerUpData[type].RunWithoutClick)
            {
                EventData _e = new EventData("OnPowerUpClickedEvent");
                _e.Data["type"] = (int)type;
                Singleton<GameManager>.Instance.EventManager.CallOnPowerUpClickedEvent(_e);

                UnSelectPowerup();
            }
            else
            {
                // Disable powerup button to avoid multiple powerup selection
                Button button = _buttonsByType[type];
                button.interactable = false;
                _selectedPowerup = type;

                yield return new WaitForSeconds(0.1f); // Wait a little to ensure that disable Button

                EventData _e = new EventData("OnPowerUpSelectedEvent");
                _e.Data["type"] = (int)type;
                Singleton<GameManager>.Instance.EventManager.CallOnPowerUpSelectedEvent(_e);
            }
        }
        yield return null;
    }

    private void OnAvailablePowerupButtonDragged(GameData.PowerUpType type)
    {
        SendClickedPowerupEvent(type);
    }

    /// <summary>
    /// Asks the form system to open the buy form for atype; fromScreen is empty except on the
    /// resurrect path.
    /// </summary>
    private void OpenPowerupBuyWindow(GameData.PowerUpType atype, string fromScreen = "")
    {
        {
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
            e.Data["powerup"] = atype;
            e.Data["fromScreen"] = fromScreen;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
    }

    /// <summary>
    /// Same request as OpenPowerupBuyWindow with an extra "resurrect_patch" flag added to the data.
    /// </summary>
    private void OpenPowerupBuyWindowNoGold(GameData.PowerUpType atype, string fromScreen = "")
    {
        {
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
            e.Data["powerup"] = atype;
            e.Data["fromScreen"] = fromScreen;
            e.Data["resurrect_patch"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
    }

    /// <summary>
    /// Gold equal to the cost counts as enough, since the comparison is &gt;=.
    /// </summary>
    private bool IsEnoughGold(GameData.PowerUpType atype)
    {
        return Singleton<GameManager>.Instance.Settings.User.GetGoldCount() >= Singleton<GameManager>.Instance.GameData.XMLPowerUpData[atype].GoldBarsCosts;
    }

    /// <summary>
    /// In the editor a held left mouse button counts as a touch; on a device any active touch
    /// counts.
    /// </summary>
    private bool IsTouch()
    {
        if (Application.isEditor) return Input.GetMouseButton(0);
        else return Input.touchCount > 0;
    }

    /// <summary>
    /// Polls once per frame and re-enables the button only after the finger or mouse button is
    /// released, so a press still held from the drop cannot fire it again.
    /// </summary>
    IEnumerator EnableButtonOnMouseUp(Button btn)
    {
        while (IsTouch())
        {
            yield return null;
        }
        btn.interactable = true;
    }

    /// <summary>
    /// Expects "type" as a boxed int and "waitformouseup" as a boxed bool in the event data; the
    /// casts throw if either is missing or of another type.
    /// </summary>
    private void OnPowerUpDropedOnFieldEvent(EventData e)
    {
        if (_tutor_8_state == 2) // wait tutor for click
        {
            return;
        }

        GameData.PowerUpType type = (GameData.PowerUpType)(int)e.Data["type"];
        Button btn = _buttonsByType[type];
        bool waitForMouseup = (bool)e.Data["waitformouseup"];

        if (waitForMouseup)
        {
            StartCoroutine(EnableButtonOnMouseUp(btn));
        }
        else
        {
            btn.interactable = true;
        }

        // The selection is cleared 0.2 s after the drop, not at once.
        Invoke("UnSelectPowerup", 0.2f);
    }

    /// <summary>
    /// Re-enables the used power-up's button and clears the selection immediately.
    /// </summary>
    private void OnPowerUpUsedEvent(EventData e)
    {
        GameData.PowerUpType type = (GameData.PowerUpType)(int)e.Data["type"];
        Button btn = _buttonsByType[type];
        btn.interactable = true;
        UnSelectPowerup();
    }

    /// <summary>
    /// "resurrect" goes through the normal Boots click path, including the selection rules.
    /// "buyresurrect" opens the Boots buy form, keeping the "resurrect_patch" flag when the
    /// incoming event has it.
    /// </summary>
    private void OnEventFromResurrectWindowEvent(EventData e)
    {
        string command = (string)e.Data["command"];

        if (command == "resurrect")
        {
            PowerUpJumpOnClick();
        }
        else if (command == "buyresurrect")
        {
            if (e.Data.ContainsKey("resurrect_patch"))
            {
                OpenPowerupBuyWindowNoGold(GameData.PowerUpType.Boots, "resurrect");
            }
            else
            {
                OpenPowerupBuyWindow(GameData.PowerUpType.Boots, "resurrect");
            }
            
        }
    }

    /// <summary>
    /// Turns popup triggers on or off for the six main buttons only; the empty placeholders are not
    /// touched.
    /// </summary>
    public void ActivateTriggers()
    {
        _PowerUpJump.GetComponent<PopupTrigger>().SetActive(true);
        _PowerUpBomb.GetComponent<PopupTrigger>().SetActive(true);
        _PowerUpLightning.GetComponent<PopupTrigger>().SetActive(true);
        _PowerUpTornado.GetComponent<PopupTrigger>().SetActive(true);
        _PowerUpMorningstar.GetComponent<PopupTrigger>().SetActive(true);
        _PowerUpFire.GetComponent<PopupTrigger>().SetActive(true);
    }

    public void DeactivateTriggers()
    {
        _PowerUpJump.GetComponent<PopupTrigger>().SetActive(false);
        _PowerUpBomb.GetComponent<PopupTrigger>().SetActive(false);
        _PowerUpLightning.GetComponent<PopupTrigger>().SetActive(false);
        _PowerUpTornado.GetComponent<PopupTrigger>().SetActive(false);
        _PowerUpMorningstar.GetComponent<PopupTrigger>().SetActive(false);
        _PowerUpFire.GetComponent<PopupTrigger>().SetActive(false);
    }

	/// <summary>
	/// Force-hides whatever popup each main button currently has; buttons without one are skipped.
	/// </summary>
	public void HidePowerupPopups()
	{
		if (_PowerUpJump.GetComponent<PopupTrigger>().GetPopupScript() != null)
		{
			_PowerUpJump.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		}

		if (_PowerUpBomb.GetComponent<PopupTrigger>().GetPopupScript() != null)
		{
			_PowerUpBomb.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		}

		if (_PowerUpLightning.GetComponent<PopupTrigger>().GetPopupScript() != null)
		{
			_PowerUpLightning.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		}

		if (_PowerUpTornado.GetComponent<PopupTrigger>().GetPopupScript() != null)
		{
			_PowerUpTornado.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		}

		if (_PowerUpMorningstar.GetComponent<PopupTrigger>().GetPopupScript() != null)
		{
			_PowerUpMorningstar.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		}

		if (_PowerUpFire.GetComponent<PopupTrigger>().GetPopupScript() != null)
		{
			_PowerUpFire.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		}
	}

    /// <summary>
    /// One hidden arrow per power-up whose player unlock state is 0 or more, placed 0.3 world units
    /// to the right of its button at 70% scale. Alpha starts at 0 so ShowHideArrows can fade it in.
    /// </summary>
    private void CreateArrows()
    {
        _arrows = new List<CanvasGroup>();
        foreach (KeyValuePair<GameData.PowerUpType, Button> item in _buttonsByType)
        {
            if(Singleton<GameManager>.Instance.Player.PowerUpsState[item.Key] >= 0)
            {
                Button btn = item.Value;

                GameObject arrowInstance;

                // Instantiate arrow
                arrowInstance = MatchAnimFabrik.InstantiateObjectWithName("FreePowerupArrowNew", gameObject, false, false);
                arrowInstance.name = "arrow_" + item.Value.gameObject.name;

                arrowInstance.transform.position = btn.transform.position + new Vector3(0.3f, 0f, 0f);
                arrowInstance.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

                CanvasGroup arrow = arrowInstance.GetComponent<CanvasGroup>();
                arrow.alpha = 0;
                arrowInstance.SetActive(false);

                _arrows.Add(arrow);
            }
        }

        // The tutorial arrow gets no position here; ShowArrowForTutor_8 and ShowArrowForTutor_35
        // each set one before showing it.
        GameObject arrowInstance2;

        // Instantiate arrow for tutors 8 and 35
        arrowInstance2 = MatchAnimFabrik.InstantiateObjectWithName("FreePowerupArrowNew", gameObject, false, false);
        arrowInstance2.name = "arrow_tutor_8";

        arrowInstance2.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

        _arrowForTutors_8_35 = arrowInstance2.GetComponent<CanvasGroup>();
        _arrowForTutors_8_35.alpha = 0;
        arrowInstance2.SetActive(false);
    }

    /// <summary>
    /// Uses the flag's value before the flip to choose the direction: hidden arrows fade in over
    /// 0.25 s, shown ones fade out and are deactivated when the fade ends. Cancelling running
    /// tweens first stops an older fade-out's callback from deactivating an arrow that is fading
    /// back in.
    /// </summary>
    private void ShowHideArrows()
    {
        for (int i = 0; i < _arrows.Count; i++)
        {
            CanvasGroup arrow = _arrows[i];
            GameObject arrowObject = arrow.gameObject;
            arrowObject.SetActive(true);

            if (_arrowsNotVisible)
            {
                LeanTween.cancel(arrowObject);
                MatchHelperTools.FadeInCanvasGroup(arrow, 0.25f);
            }
            else
            {
                LeanTween.cancel(arrowObject);
                MatchHelperTools.FadeOutCanvasGroup(arrow, 0.25f).setOnComplete(() =>
                    {
                        arrow.gameObject.SetActive(false);
                    });
            }
        }

        _arrowsNotVisible = !_arrowsNotVisible;
    }

    /// <summary>
    /// With a "tutor9" key, popup triggers are turned back on and, for each slot, the main button
    /// is re-enabled when the player owns any, else the placeholder (for Bomb also its add button).
    /// A "FinishLevel" key then closes popups; otherwise the arrows are toggled.
    /// </summary>
    private void OnFreePowerUpClickedEvent(EventData e)
    {
        if(e.Data.ContainsKey("tutor9"))
        {
            ActivateTriggers();

            if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Boots] > 0)
            {
                _PowerUpJump.GetComponent<Button>().interactable = true;
            }
            else
            {
                _PowerUpJumpEmpty.GetComponent<Button>().interactable = true;
            }

            if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] > 0)
            {
                _PowerUpBomb.GetComponent<Button>().interactable = true;
            }
            else
            {
                _PowerUpBombEmpty.GetComponent<Button>().interactable = true;
                _PowerUpBombAdd.GetComponent<Button>().interactable = true;
            }

            if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Lightning] > 0)
            {
                _PowerUpLightning.GetComponent<Button>().interactable = true;
            }
            else
            {
                _PowerUpLightningEmpty.GetComponent<Button>().interactable = true;
            }

            if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Tornado] > 0)
            {
                _PowerUpTornado.GetComponent<Button>().interactable = true;
            }
            else
            {
                _PowerUpTornadoEmpty.GetComponent<Button>().interactable = true;
            }

            if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Morningstar] > 0)
            {
                _PowerUpMorningstar.GetComponent<Button>().interactable = true;
            }
            else
            {
                _PowerUpMorningstarEmpty.GetComponent<Button>().interactable = true;
            }

            if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Fire] > 0)
            {
                _PowerUpFire.GetComponent<Button>().interactable = true;
            }
            else
            {
                _PowerUpFireEmpty.GetComponent<Button>().interactable = true;
            }
        }

        if (e.Data.ContainsKey("FinishLevel"))
        {
            HidePowerupPopups();
        }
        else
        {
            ShowHideArrows();
        }
    }

    /// <summary>
    /// on event insta charge collected
    /// </summary>
    /// <param name="e"></param>
    void OnInstaChargeCollectedEvent(EventData e)
    {
        // Event x and y must be boxed floats. The point is converted from a top-left origin with y
        // down to the dock's centered space. For example, with the dock at local (0, 0), the point
        // (W/2, H/2) for a design resolution W by H becomes (W/2, -H/2) and then (0, 0).
        Vector3 startPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0f);
        startPos.y *= -1f;

        // local pos
        startPos += transform.localPosition * -1f;

        startPos.x -= UIConsts.DESIGN_RESOLUTION.x / 2f;
        startPos.y += UIConsts.DESIGN_RESOLUTION.y / 2f;
        string itemName = (string)e.Data["itemName"];

        GameObject currentTreasureImage = addInstaImage(startPos, itemName);

        Image iconImage = currentTreasureImage.GetComponent<Image>();

        // The item name picks the slot the icon flies to through its inventory item and
        // MatchHelperTools.GetPowerUpForInsta; a power-up outside the button map makes the lookup
        // below throw.
        GameData.ItemType item = GameData.GetInventoryItemFromString(itemName);
        GameData.PowerUpType powerup = MatchHelperTools.GetPowerUpForInsta(item);

        Vector3 endPos = _buttonsByType[powerup].transform.localPosition;
        // Flies the icon after EFFECTS_FLY_OBSTACLE_DELAY_TIME for EFFECTS_FLY_OBSTACLE_TWEEN_TIME
        // seconds. The fade and shrink below each take 0.5 s and start
        // EFFECTS_FLY_OBSTACLE_TWEEN_TIME seconds after this call.
        LeanTween.value(currentTreasureImage, startPos, endPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setEase(LeanTweenType.easeInOutCubic)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((Vector3 val) =>
            {
                currentTreasureImage.GetComponent<RectTransform>().anchoredPosition3D = val;
            });

        LeanTween.value(currentTreasureImage, 1f, 0f, 0.5f)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setOnUpdate((float val) =>
            {
                Color c = iconImage.color;
                c.a = val;
                iconImage.color = c;
            });

        // The shrink's completion is the only place the icon is destroyed; it is detached first so
        // it leaves the dock's hierarchy at once.
        LeanTween.scale(currentTreasureImage, Vector3.zero, 0.5f)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setOnComplete(() =>
            {
                currentTreasureImage.transform.SetParent(null);
                Destroy(currentTreasureImage);
            });
    }

    /// <summary>
    /// Builds a centered UI image for the collected item, sized by the sprite from
    /// MatchConsts.ITEMS_ATLAS named itemName plus ".png". Its CanvasGroup stops it from blocking
    /// raycasts, so clicks under it still reach the buttons.
    /// </summary>
    GameObject addInstaImage(Vector3 pos, string itemName)
    {
        var imageObject = new GameObject();
        imageObject.name = "_iconInstaCharge";

        var canvasGroup = imageObject.AddComponent<CanvasGroup>();
        canvasGroup.blocksRaycasts = false;

        imageObject.transform.parent = this.gameObject.transform;

        var rectTransform = imageObject.AddComponent<RectTransform>();

        var image = imageObject.AddComponent<Image>();

        Sprite sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, itemName + ".png");

        image.sprite = sprite;

        rectTransform.anchoredPosition3D = new Vector3(0f, 0f, 0f);
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        rectTransform.sizeDelta = new Vector2(0f, 0f);
        rectTransform.anchoredPosition3D = pos;

        // With sizeDelta at zero the image would not show, so SetNativeSize sizes the rect to the
        // sprite.
        image.SetNativeSize();

        image.transform.localScale = new Vector3(1f, 1f, 1f);

        return imageObject;
    }

    /// <summary>
    /// Subscribes in Awake, before Start has looked up the children the handlers use. OnDestroy
    /// removes the same eight handlers, since the events are static and would otherwise keep this
    /// component referenced.
    /// </summary>
    void Awake()
    {
        EventManager.OnPowerUpChangedEvent += OnPowerUpChangedEvent;
        EventManager.OnPowerUpDropedOnFieldEvent += OnPowerUpDropedOnFieldEvent;
        EventManager.OnPowerUpUsedEvent += OnPowerUpUsedEvent;
        EventManager.OnEventFromResurrectWindowEvent += OnEventFromResurrectWindowEvent;
        EventManager.OnFreePowerUpClickedEvent += OnFreePowerUpClickedEvent;
        EventManager.OnInstaChargeCollectedEvent += OnInstaChargeCollectedEvent;

        EventManager.OnNeedTutor8Event += OnNeedTutor8;
        EventManager.OnTutor35Event += OnTutor35;
    }

    void OnDestroy()
    {
        EventManager.OnPowerUpChangedEvent -= OnPowerUpChangedEvent;
        EventManager.OnPowerUpDropedOnFieldEvent -= OnPowerUpDropedOnFieldEvent;
        EventManager.OnPowerUpUsedEvent -= OnPowerUpUsedEvent;
        EventManager.OnEventFromResurrectWindowEvent -= OnEventFromResurrectWindowEvent;
        EventManager.OnFreePowerUpClickedEvent -= OnFreePowerUpClickedEvent;
        EventManager.OnInstaChargeCollectedEvent -= OnInstaChargeCollectedEvent;

        EventManager.OnNeedTutor8Event -= OnNeedTutor8;
        EventManager.OnTutor35Event -= OnTutor35;
    }

    /// <summary>
    /// With no bombs and tutorial 35 not yet shown, it shows 35 and marks 8 and 34 as done.
    /// Otherwise, if tutorial 8 is not yet done and any power-up's user state is 0 or more, it
    /// either marks 8 done when tutorials are off or shows 8 with the bomb arrow. If none
    /// qualifies, nothing happens.
    /// </summary>
    private void OnNeedTutor8(EventData e = null)
    {
        // if 0 bomb - tutor 35 - buy bomb
        if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] == 0 &&
            Singleton<GameManager>.Instance.Player.IsTutorialShowed("35") == false)
        {
            Singleton<GameManager>.Instance.ShowTutorial("35", false); // 35
            Singleton<GameManager>.Instance.Player.SetTutorialShowed("8"); // 8
            Singleton<GameManager>.Instance.Player.SetTutorialShowed("34"); // 34
        }
        else if (Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("8") == false)
        {
            // The loop only tests whether any state qualifies; the break or return on the first
            // match means the tutorial is shown at most once.
            foreach (KeyValuePair<GameData.PowerUpType, int> kvp in Singleton<GameManager>.Instance.Settings.User.PowerUpsState)
            {
                if (kvp.Value >= 0) // if any powerup is unlocked
                {
                    if (Singleton<GameManager>.Instance.Player.Tutorials == false) // if tutorials switched off - mark the tutor as shown
                    {
                        Singleton<GameManager>.Instance.Player.SetTutorialShowed("8");
                        return;
                    }

                    Singleton<GameManager>.Instance.ShowTutorial("8", false);
                    // show arrow at the bomb
                    ShowArrowForTutor_8();
                    break;
                }
            }
        }
    }

    private void OnTutor35(EventData e = null)
    {
        ShowArrowForTutor_35();
    }

    /// <summary>
    /// Enters tutorial state 1, which CheckBombPowerupTutorial waits for. It shows the shared arrow
    /// above the bomb slot and makes the bomb button and its popup usable even if other code
    /// disabled them.
    /// </summary>
    private void ShowArrowForTutor_8()
    {
        _tutor_8_state = 1; // waiting for user click

        // arrow
        GameObject arrowObject = _arrowForTutors_8_35.gameObject;
        _arrowForTutors_8_35.transform.localPosition = new Vector3(65f, 185f, 0f);
        arrowObject.SetActive(true);
        LeanTween.cancel(arrowObject);
        MatchHelperTools.FadeInCanvasGroup(_arrowForTutors_8_35, 0.25f);

        _PowerUpBomb.GetComponent<PopupTrigger>().SetActive(true);
        _PowerUpBomb.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Points the shared arrow at the bomb add button and grants 10 gold through
    /// Settings.User.AddGold, then makes the add button interactable so the player can open the
    /// bomb buy form.
    /// </summary>
    private void ShowArrowForTutor_35()
    {
        // arrow
        GameObject arrowObject = _arrowForTutors_8_35.gameObject;
        arrowObject.SetActive(true);
        _arrowForTutors_8_35.transform.localPosition = new Vector3(65f, 174f, 0f);
        LeanTween.cancel(arrowObject);
        MatchHelperTools.FadeInCanvasGroup(_arrowForTutors_8_35, 0.25f);

        Singleton<GameManager>.Instance.Settings.User.AddGold(10);

        _PowerUpBomb.GetComponent<PopupTrigger>().SetActive(true);
        _PowerUpBombAdd.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Activates the arrow before fading it out, so the tween runs even when the arrow was
    /// inactive; it is deactivated again when the 0.25 s fade ends.
    /// </summary>
    private void HideArrowForTutor_8_35()
    {
        // tutor arrow
        GameObject arrowObject = _arrowForTutors_8_35.gameObject;
        arrowObject.SetActive(true);
        LeanTween.cancel(arrowObject);
        MatchHelperTools.FadeOutCanvasGroup(_arrowForTutors_8_35, 0.25f).setOnComplete(() =>
        {
            _arrowForTutors_8_35.gameObject.SetActive(false);
        });
    }
}
