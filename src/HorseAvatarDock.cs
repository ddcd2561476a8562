/*
 * Shows the horse portrait, name and coloured state label, and reacts to horse events raised
 * elsewhere. Start finds two stacked images under Base and builds a hidden feather popup. It then
 * either hides the dock when there is no horse yet or paints the current state at once. Later
 * state changes cross-fade the old portrait into the new one over 0.2 seconds, and one of four
 * state buttons stays visible to open the horse state form.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HorseAvatarDock : MonoBehaviour {

    public GameObject HorseFeatherPopupPrefab;

    /// <summary>
    /// Each list is indexed by the user's HorseType, so every list needs an entry for each horse
    /// type in use.
    /// </summary>
    public List<Sprite> HealthySprites;
    public List<Sprite> NormalSprites;
    public List<Sprite> MalnourishedSprites;
    public List<Sprite> DyingSprites;

    private HorseFeatherPopup _popupFeather;

    private GameData.HorseState _prevState;
    /// <summary>
    /// Two stacked images: _imagePrev holds the outgoing sprite during a cross-fade and
    /// _imageCurrent the incoming one.
    /// </summary>
    private Image _imagePrev;
    private Image _imageCurrent;
    private Transform _base;

    public Color HealthyColor;
    public Color NormalColor;
    public Color MalnourishedColor;
    public Color DyingColor;

    public Text NameText;
    public Text StateText;

    /// <summary>
    /// One button per state, indexed by the integer value of GameData.HorseState; UpdateOverSprite
    /// leaves only the matching one active.
    /// </summary>
    public List<GameObject> Buttons;

    private void Awake()
    {
        EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
        EventManager.OnHorseFeatherPopupEvent += OnHorseFeatherPopup;
        EventManager.OnHorseAddedEvent += OnHorseAdded;
    }

    private void OnDestroy()
    {
        EventManager.OnHorseStateChangedEvent -= OnHorseStateChange;
        EventManager.OnHorseFeatherPopupEvent -= OnHorseFeatherPopup;
        EventManager.OnHorseAddedEvent -= OnHorseAdded;
    }

    protected void Start()
    {
        _base = transform.Find("Base");
        _imagePrev = _base.Find("ImagePrev").GetComponent<Image>();
        _imageCurrent = _base.Find("ImageCurrent").GetComponent<Image>();

        NameText.text = GameManager.Instance.Settings.User.HorseName;

        //Popup
        {
            // The popup is parented to this dock and moved last among its siblings so it draws
            // above the portrait, then hidden at once.
            var go = Instantiate(HorseFeatherPopupPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            go.transform.SetParent(transform);
            go.transform.localPosition = new Vector3(-100, -100, 0);
            go.transform.SetAsLastSibling();
            _popupFeather = go.GetComponent<HorseFeatherPopup>();
            _popupFeather.InitPopup();
            _popupFeather.HideForce();
        }

        // A negative HorseType means no horse yet. Calling OnDestroy drops all three handlers and
        // only the horse-added one is re-added; ShowMeter later re-adds the other two, so no
        // handler is registered twice.
        if (GameManager.Instance.Settings.User.HorseType < 0)
        {
            HideMeterForce();
            NameText.text = string.Empty;
            //prevent double
            OnDestroy();
            EventManager.OnHorseAddedEvent += OnHorseAdded;
        }
        else
        {
            SetHorseStateForce(GameManager.Instance.Settings.User.HorseCurrentState);
        }
    }

    public void OnHorseFeatherPopup(EventData e)
    {
        // Only state 1 opens the popup; other values, such as the -1 the popup raises when hiding,
        // are ignored.
        int _state = (int)e.Data["state"];
        if (_state == 1)
        {
            _popupFeather.ShowPopup();
        }
        else
        {
        }
    }

    public void OnHorseAdded(EventData e)
    {
        ShowMeter();
    }


    public void OnHorseStateChange(EventData e)
    {
        SetHorseState(GameManager.Instance.Settings.User.HorseCurrentState);
    }

    private void UpdateHorseStateForTexts(GameData.HorseState state)
    {
        if (state == GameData.HorseState.Healthy)
        {
            StateText.text = Localer.GetText("Healthy");
            StateText.color = HealthyColor;
        }
        else if (state == GameData.HorseState.Dying)
        {
            StateText.text = Localer.GetText("Dying");
            StateText.color = DyingColor;
        }
        else if (state == GameData.HorseState.Malnourished)
        {
            StateText.text = Localer.GetText("Malnourished");
            StateText.color = MalnourishedColor;
        }
        else
        {
            StateText.text = Localer.GetText("Normal");
            StateText.color = NormalColor;
        }
    }

    private void SetHorseStateForce(GameData.HorseState state)
    {
        _imagePrev.CrossFadeAlpha(0, 0, false);
        _imageCurrent.CrossFadeAlpha(1, 0, false);

        _imageCurrent.sprite = GetSpriteByType(state);

        UpdateHorseStateForTexts(state);
        UpdateOverSprite(state);
    }


    private Sprite GetSpriteByType(GameData.HorseState state)
    {
        // HorseType is used directly as the index, and any state other than Healthy, Normal or
        // Malnourished falls through to the dying list.
        int index = GameManager.Instance.Settings.User.HorseType;
        if (state == GameData.HorseState.Healthy)
            return HealthySprites[index];
        else if (state == GameData.HorseState.Normal)
            return NormalSprites[index];
        else if (state == GameData.HorseState.Malnourished)
            return MalnourishedSprites[index];
        return DyingSprites[index];
    }

    private void SetHorseState(GameData.HorseState state)
    {
        // The old sprite moves to _imagePrev and both alphas are snapped (previous opaque, current
        // invisible). Both then fade in opposite directions over 0.2 seconds, so the portrait
        // blends from old to new without a blank frame.
        _imagePrev.sprite = _imageCurrent.sprite;
        _imageCurrent.sprite = GetSpriteByType(state);
        _imagePrev.CrossFadeAlpha(1, 0, false);
        _imageCurrent.CrossFadeAlpha(0, 0, false);

        _imagePrev.CrossFadeAlpha(0, 0.2f, false);
        _imageCurrent.CrossFadeAlpha(1, 0.2f, false);

        UpdateHorseStateForTexts(state);
        UpdateOverSprite(state);
    }

    private void ShowMeter()
    {
        LeanTween.cancel(_base.gameObject);
        LeanTween.value(_base.gameObject, _base.gameObject.GetComponent<CanvasGroup>().alpha, 1f, 0.3f)
            .setOnUpdate(delegate (float val)
            {
                _base.gameObject.GetComponent<CanvasGroup>().alpha = val;
            }
        );
        NameText.text = GameManager.Instance.Settings.User.HorseName;
        SetHorseStateForce(GameManager.Instance.Settings.User.HorseCurrentState);

        // Re-subscribes the two handlers that Start removed while no horse existed.
        EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
        EventManager.OnHorseFeatherPopupEvent += OnHorseFeatherPopup;
    }

    private void HideMeterForce()
    {
        _base.GetComponent<CanvasGroup>().alpha = 0;
    }

    private void UpdateOverSprite(GameData.HorseState state)
    {
        for (int i = 0; i < Buttons.Count; ++i)
        {
            Buttons[i].SetActive(false);
        }

        Buttons[(int)state].SetActive(true);
    }

    public void Button_0OnClick()
    {
        ShowState();
    }

    public void Button_1OnClick()
    {
        ShowState();
    }

    public void Button_2OnClick()
    {
        ShowState();
    }

    public void Button_3OnClick()
    {
        ShowState();
    }

    private void ShowState()
    {
        // No form opens while LastLevelWinTrigger is set.
        if (GameManager.Instance.Settings.User.LastLevelWinTrigger)
        {
            return;
        }
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.HORSE_STATE;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }
}
