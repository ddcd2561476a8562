/*
 * Stamina gauge for the horse on the shared stick meter, with its own info popup. Start draws the
 * bar from the stored stamina timer and builds a hidden popup, and stamina events animate the bar
 * afterwards. The plus button toggles the popup through _showindSomething, or raises the feather
 * popup event when the horse is dying. Feather-popup and dying-state events force the stamina
 * popup closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorseStaminaMeterDock : HorseMeterBase
{
    public GameObject HorseStaminaMeterPopupPrefab;

    private HorseStaminaMeterPopup _popup;

    #region MonoBehaviour functions

    void Awake()
    {
        EventManager.OnHorseStaminaMeterChangedEvent += OnMeterChanged;
        EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
        EventManager.OnHorseFeatherPopupEvent += OnHorseFeatherPopup;
        EventManager.OnHorseAddedEvent += OnHorseAdded;
	}
	
	void OnDestroy()
	{
        EventManager.OnHorseStaminaMeterChangedEvent -= OnMeterChanged;
        EventManager.OnHorseStateChangedEvent -= OnHorseStateChange;
        EventManager.OnHorseFeatherPopupEvent -= OnHorseFeatherPopup;
        EventManager.OnHorseAddedEvent -= OnHorseAdded;
	}

    protected new void Start()
    {
        StartMeter();
        CreateSticks();
        UpdateMeterForce(GameManager.Instance.Settings.User.HorseStaminaTimer / MapConsts.HORSE_STAMINA_MAX_TIME);

        //popup
        GameObject go = Instantiate(HorseStaminaMeterPopupPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        go.transform.SetParent(transform);
        go.transform.localPosition = new Vector3(80, -100, 0);
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        go.transform.SetAsLastSibling();
        _popup = go.GetComponent<HorseStaminaMeterPopup>();
        _popup.InitPopup();
        _popup.HideForce();
        // Nothing is marked open yet, so the first plus click opens rather than closes.
        _showindSomething = false;


        if (GameManager.Instance.Settings.User.HorseType < 0)
        {
            HideMeterForce();
        }
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Call when PlusButton on click
    /// </summary>
    public override void PlusButtonOnClick()
    {
        if (!IsOpened())
        {
            //Can show only if it's not hidden
            return;
        }

        //Check if showing something
        if (_showindSomething)
        {
            _showindSomething = false;
            if (_popup.IsShowing)
            {
                _popup.HidePopup();
            }
            else
            {
            }
            return;
        }



        if (GameManager.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Dying)
        {
            //Show feather popup
            _showindSomething = true;
            EventData eventData = new EventData("OnHorseFeatherPopupEvent");
            eventData.Data["state"] = 1;
            GameManager.Instance.EventManager.CallOnHorseFeatherPopupEvent(eventData);
        }
        else
        {
            _showindSomething = true;
            _popup.ShowPopup();
        }
    }

    public void OnClosePopup()
    {
        _showindSomething = false;
    }

    public void ReInit()
    {
        _popup.ReInit();
    }


    public void OnHorseStateChange(EventData e)
    {
        //Hide close popup if dying
        if (GameManager.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Dying)
        {
            _popup.HideForce();
        }
    }

    public void OnHorseFeatherPopup(EventData e)
    {
        int _state = (int)e.Data["state"];
        if (_state == 1)
        {
            _showindSomething = false;
            // Clearing the flag makes the next plus click open again instead of trying to close.
            _popup.HideForce();
        }
        else
        {
        }
    }

    public void OnHorseAdded(EventData e)
    {
        ShowMeter();
    }

    #endregion
}
