/*
 * Represents a gate on the map. It can be shown closed, hidden, or opened with a short crossfade
 * and sound before fading out. Hovering the gate for 0.2 s raises a show-popup event carrying the
 * gate's data and position. Leaving the gate sends a conditional hide request, and
 * OnHideGatePopupEvent settles whether the popup actually hides. OnInit has to supply the data and
 * subscribe before the popup or GetPointId is used, and OnUnInit removes that subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MapGate : MonoBehaviour
{
    private Collider2D _collider;
    private bool _popupVisible;
    /// <summary>
    /// Seconds the cursor has rested on the gate since entering or since the popup was last raised.
    /// </summary>
    private float _overTimer;
    private bool _over;
    private MapGateData _gateData;    
    /// <summary>
    /// Collider state saved by DisableTemporary; Start sets it to true.
    /// </summary>
    private bool _prevState;
    private bool _temporaryDisabled;
    private bool _canBeUnlocked;

    public GameObject Opened;
    public GameObject Closed;

    #region Unity Methods
    void Start()
    {
        _popupVisible = false;
        _overTimer = 0f;
        _over = false;
        _prevState = true;
    }
    #endregion


    #region Public methods

    /// <summary>
    /// Shows the gate as closed: the closed sprite is opaque and the opened sprite is invisible.
    /// </summary>
    public void ShowForce()
    {
        gameObject.SetActive(true);
        Helpers.SetAlpha(Opened, 0f);
        Helpers.SetAlpha(Closed, 1f);
    }

    public void HideForce()
    {
        gameObject.SetActive(false);
        Helpers.SetAlpha(Opened, 1f);
        Helpers.SetAlpha(Closed, 0f);        
    }

    /// <summary>
    /// The collider is switched off first so the opening gate stops receiving mouse events. The
    /// sprites crossfade over 0.5 s, and HideSmooth fades both out at 1.5 s.
    /// </summary>
    public void OpenGate()
    {
        gameObject.SetActive(true);
        gameObject.transform.GetComponent<PolygonCollider2D>().enabled = false;
        Helpers.SetAlpha(Opened, 0f);
        Helpers.SetAlpha(Closed, 1f);

        // красивое открытие гейта
        LeanTween.alpha(Opened, 1f, 0.5f);
        LeanTween.alpha(Closed, 0f, 0.5f);

        MusicManager.playSound("gate_opening");

        Invoke("HideSmooth", 1.5f);
    }

    void HideSmooth()
    {
        // Cancels any tweens still running on these objects before the fade-out starts.
        LeanTween.cancel(Opened);
        LeanTween.cancel(Closed);

        LeanTween.alpha(Opened, 0f, 0.5f);
        LeanTween.alpha(Closed, 0f, 0.5f);

        MusicManager.playSound("artifact_set_completed");
    }

    /// <summary>
    /// Removes the gate immediately, with no animation.
    /// </summary>
    public void OpenGateForce()
    {
        gameObject.SetActive(false);
    }

    void OnMouseEnter()
    {
        // Hover does not begin while any window is open.
        if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow())
        {
            return;
        }

        _over = true;
        _overTimer = 0f;
    }

    void OnMouseExit()
    {
        _over = false;
        _overTimer = 0f;

        // Asks for the popup to be hidden with a tryhide flag instead of hiding it directly.
        if (_popupVisible == true)
        {
            EventData evd = new EventData("OnShowGatePopupEvent");
            evd.Data["tryhide"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnShowGatePopupEvent(evd);
        }
    }

    /// <summary>
    /// Packs the position, gate data, unlock flag and gate object into the show event, then marks
    /// the popup as visible.
    /// </summary>
    void ShowPopup(MapGateData gateData)
    {
        Vector3 v3 = gameObject.transform.position;
        EventData ed = new EventData("OnShowGatePopupEvent");
        ed.Data["x"] = v3.x;
        ed.Data["y"] = v3.y;
        ed.Data["gateData"] = gateData;
        ed.Data["unlock"] = _canBeUnlocked;
        ed.Data["gate"] = gameObject;
        Singleton<GameManager>.Instance.EventManager.CallOnShowGatePopupEvent(ed);

        _popupVisible = true;
    }
    #endregion


    #region Unity Methods
    /// <summary>
    /// Does nothing while the pointer is over the map main menu's controller. Otherwise each 0.2 s
    /// of hover away from UI raises the popup again and resets the timer.
    /// </summary>
    void Update()
    {
        GameObject map = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
        if (map != null)
        {
            BaseUIController ctrl = map.GetComponent<BaseUIController>();
            if (ctrl != null)
            {
                if (ctrl.IsOver())
                {
                    return;
                }
            }
        }

        if (_over == true && !EventSystem.current.IsPointerOverGameObject())
        {
            _overTimer += Time.deltaTime;
            if (_overTimer >= 0.2f)
            {
                ShowPopup(_gateData);
                _overTimer = 0f;
            }
        }
    }
    #endregion


    #region Init/UnInit

    public void OnInit(MapGateData gateData)
    {
        _gateData = gateData;
        EventManager.OnHideGatePopupEvent += OnHideGatePopupEvent;
    }

    public void OnUnInit()
    {
        EventManager.OnHideGatePopupEvent -= OnHideGatePopupEvent;
    }

    #endregion


    #region Events

    /// <summary>
    /// A tryhide event leads to a real hide only when the cursor is no longer on this gate. Any
    /// other hide event just records that the popup is closed.
    /// </summary>
    void OnHideGatePopupEvent(EventData e)
    {
        if (e.Data.ContainsKey("tryhide"))
        {
            if (_over == false)
            {
                EventData evd = new EventData("OnShowGatePopupEvent");
                evd.Data["hide"] = true;
                Singleton<GameManager>.Instance.EventManager.CallOnShowGatePopupEvent(evd);
            }
        }
        else
        {
            _popupVisible = false;
        }
    }
    #endregion


    #region Additional functions

    /// <summary>
    /// Saves the collider state, then switches the collider off.
    /// </summary>
    public void DisableTemporary()
    {
        _temporaryDisabled = true;
        _prevState = transform.GetComponent<PolygonCollider2D>().enabled;
        transform.GetComponent<PolygonCollider2D>().enabled = false;
    }

    /// <summary>
    /// Does nothing unless DisableTemporary has run; otherwise it restores the saved collider
    /// state.
    /// </summary>
    public void EnableTemporary()
    {
        if(_temporaryDisabled == false)
        {
            return;
        }

        transform.GetComponent<PolygonCollider2D>().enabled = _prevState;
    }

    public void SetCanBeUnlocked(bool b)
    {
        _canBeUnlocked = b;
    }

    /// <summary>
    /// Requires OnInit to have run first, since the id is read from _gateData.
    /// </summary>
    public string GetPointId()
    {
        return _gateData.LevelId.ToString();
    }

    #endregion
}
