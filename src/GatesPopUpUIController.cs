/*
 * Shows a popup over a map gate with the stars and badges it needs and an unlock button.
 * OnShowGatePopupEvent stores the gate, fills the texts, sets the button state and the world
 * anchor, then shows the popup. Each frame, Update projects that anchor into the UI camera and
 * clamps it; a touch outside the popup area raises a hide request. Hide clears the gate and raises
 * the hide event. ButtonOpenGateOnClick marks the gate opened, tells the map, and hides.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Отображение попапа для gates
/// </summary>
public class GatesPopUpUIController : BasePopUpController
{
	// для позиционирования
	private Vector3 _startPos;
	

	/// <summary>
	/// The gate shown and its data, set in OnShowGatePopupEvent and cleared in Hide.
	/// </summary>
	private GameObject _gate;
	private MapGateData _gateData;
	/// <summary>
	/// UI camera of the parent Canvas, used for both touch tests and positioning.
	/// </summary>
	private Camera Cam;

	private GameObject StarsObj;
	private GameObject BadgesObj;
	/// <summary>
	/// Original position of the stars group; ChangeTexts centers both groups or mirrors them from
	/// it.
	/// </summary>
	Vector3 _startStarPos;

    private GameObject _buttonOpenGate;  // кнопка


    void Start()
    {
		FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "GatesPopUpFon");
		StarsObj = FonGameObject.transform.Find("Stars").gameObject;
		BadgesObj = FonGameObject.transform.Find("Badges").gameObject;
        _buttonOpenGate = FonGameObject.transform.Find("ButtonOpenGate").gameObject;
		_startStarPos = StarsObj.transform.localPosition;

		ClickOutside = false;
		_dWidth = 0f;
		_dHeight = 0f;

		_gate = null;
		_gateData = null;

		ReInit();

		MouseOutside = true;
		// Read from the parent's Canvas, so the popup must sit directly under a Canvas with a
		// world camera.
		Cam = transform.parent.GetComponent<Canvas>().worldCamera;
		gameObject.SetActive(false);
    }


    void Update()
    {
        UpdatePosition();
        UpdateInput();
		TryCloseMobileInput();
    }

	private void TryCloseMobileInput()
	{
		// With no touches nothing happens here.
		if (Input.touchCount > 0)
        {
			_isOver = false;
            foreach (Touch touch in Input.touches)
            {
				Vector2 point;
                Vector2 pos = touch.position;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, pos, Cam, out point);
                // The hit area is a 230 by 190 rectangle centered on the popup's pivot, in its
                // local space.
                const int width = 115;
                const int height = 95;
                bool mouseOver = point.x >= -width && point.x <= width && point.y >= -height && point.y <= height;
                if (mouseOver)
                {
                    _isOver = true;
                    break;
                }
            }

            if (!_isOver)
            {
				// Raised with tryhide on every frame in which all touches fall outside the area.
				EventData eventData = new EventData("OnHideObstaclePopupEvent");
				eventData.Data["tryhide"] = true;
				Singleton<GameManager>.Instance.EventManager.CallOnHideGatePopupEvent(eventData);
            }
        }
	}

	/// <summary>
	/// Мышь над информацией для покупки (попапом).
	/// </summary>
	private bool IsOverMobile()
    {
        // Same rectangle test as TryCloseMobileInput but returns the result; false when there are
        // no touches.
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                Vector2 point;
                Vector2 pos = touch.position;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, pos, Cam, out point);
                const int width = 115;
                const int height = 95;
                bool mouseOver = point.x >= -width && point.x <= width && point.y >= -height && point.y <= height;
                if (mouseOver)
                {
                    return true;
                }
            }

            return false;
        }

        return false;
    }

	/// <summary>
	/// Обновить позицию формы.
	/// </summary>
	protected void UpdatePosition()
	{
		if (_active)
		{
			// The anchor is projected to screen with the main camera and back to world with the UI
			// camera, so the popup follows the gate as the map view moves.
			Vector3 posGoToScreen = Camera.main.WorldToScreenPoint(_startPos);
			Vector3 screenPos = Cam.ScreenToWorldPoint(posGoToScreen);
			// Clamps to half the design resolution, in units of 100 pixels, plus a margin of 1.2
			// sideways and 0.7 vertically. A design width of 1280, for example, limits x to
			// ±(6.4+1.2)=±7.6.
			if (screenPos.x > UIConsts.DESIGN_RESOLUTION.x / 2 / 100f + 1.2f)
			{
				screenPos.x = UIConsts.DESIGN_RESOLUTION.x / 2 / 100f + 1.2f;
			}
			else if (screenPos.x < -UIConsts.DESIGN_RESOLUTION.x / 2 / 100f - 1.2f)
			{
				screenPos.x = -UIConsts.DESIGN_RESOLUTION.x / 2 / 100f - 1.2f;
			}


			if (screenPos.y > UIConsts.DESIGN_RESOLUTION.y / 2 / 100f + 0.7f)
			{
				screenPos.y = UIConsts.DESIGN_RESOLUTION.y / 2 / 100f + 0.7f;
			}
			else if (screenPos.y < -UIConsts.DESIGN_RESOLUTION.y / 2 / 100f - 0.7f)
			{
				screenPos.y = -UIConsts.DESIGN_RESOLUTION.y / 2 / 100f - 0.7f;
			}


			// z is forced to -9 whatever the projected depth was.
			screenPos.z = -9f;
			transform.position = screenPos;
		}
	}

	public Vector3 UiCorrect(Vector3 pos)
	{
		return pos;
	}

	public override void Show(Vector3 pos)
	{
	    gameObject.SetActive(true);
		_active = true;
		// Positioned at once, so the popup is already over the gate in its first visible frame.
		UpdatePosition();
	}

	public override void Hide()
	{

		// Clearing _active lets the next show event through, since OnShowGatePopupEvent ignores
		// events while the popup is open.
		_active = false;
		_gate = null;
		_gateData = null;
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		// This hide event carries no tryhide key.
		EventData eventData = new EventData("OnHideObstaclePopupEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnHideGatePopupEvent(eventData);
	    gameObject.SetActive(false);
	  
	}


    /// <summary>
    /// Обработчик события об отображении информации о воротах.
    /// </summary>
    private void OnShowGatePopupEvent(EventData e)
    {
        // вдруг отображался попап, и мы хотим скрыть его при больших координатах
        if (e.Data.ContainsKey("tryhide"))
        {
            // tryhide closes the popup only when no touch is inside its area, so a touch on the
            // popup keeps it open.
            if (!IsOverMobile())
            {
                Hide();
            }

            return;
        }

        // An explicit hide key closes the popup without the touch test.
        if (e.Data.ContainsKey("hide")) // вдруг пришло указание на его скрытие
        {
            Hide();        
            return;
        }

        // вдруг уже попап открыт
        if (_active)
        {
            return;
        }

		// Expects gateData, gate, unlock, x and y in the event data; the texts are filled from
		// gateData.
		_gateData = (MapGateData) e.Data["gateData"];
		ChangeTexts(_gateData);
		_gate = (GameObject) e.Data["gate"];

	    bool unlock = (bool) e.Data["unlock"];
	    // Unlock true gives an enabled button at full opacity; false gives a disabled button at
	    // alpha 0.6 with the locked label.
	    if (unlock) // если ворота не заблокированы
	    {
            _buttonOpenGate.GetComponent<UIButton>().Enable();
            _buttonOpenGate.GetComponent<CanvasGroup>().alpha = 1f;
            _buttonOpenGate.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("UnlockGate");
	    }
	    else
	    {
            _buttonOpenGate.GetComponent<UIButton>().Disable();
            _buttonOpenGate.GetComponent<CanvasGroup>().alpha = 0.6f;
            _buttonOpenGate.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("LockedGate");
	    }
	 
		// The anchor is 2.5 world units above the given point, with z 0.
		Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"] + 2.5f, 0f);
	    _startPos = pos;

        Show(Vector3.zero);
		
    }

    /// <summary>
    /// Изменяет текст для всплывающей информации для ворот
    /// </summary>
    /// <param name="data"></param>
	void ChangeTexts(MapGateData data)
	{
		// When both are needed, stars stay at the original x and badges are mirrored to -x. When
		// only one is needed, that group is centered at x 0. When neither is needed, both groups
		// are left as they were.
		if (data.StarsNeeded > 0)
		{
			if (data.BadgesNeeded > 0)
			{
				StarsObj.SetActive(true);
				BadgesObj.SetActive(true);
				UpdateStars(data.StarsNeeded);
				UpdateBadges(data.BadgesNeeded);

				StarsObj.transform.localPosition = new Vector3(_startStarPos.x, _startStarPos.y, _startStarPos.z);
				BadgesObj.transform.localPosition = new Vector3(-_startStarPos.x, _startStarPos.y, _startStarPos.z);
			}
			else
			{
				StarsObj.SetActive(true);
				BadgesObj.SetActive(false);
				UpdateStars(data.StarsNeeded);
				StarsObj.transform.localPosition = new Vector3(0, _startStarPos.y, _startStarPos.z);
			}
		}
		else
		{
			if (data.BadgesNeeded > 0)
			{
				StarsObj.SetActive(false);
				BadgesObj.SetActive(true);
				UpdateBadges(data.BadgesNeeded);
				BadgesObj.transform.localPosition = new Vector3(0, _startStarPos.y, _startStarPos.z);
			}
		}
	}

    /// <summary>
    /// Обновить информацию о звёздах.
    /// </summary>
    private void UpdateStars(int needed)
    {
        int stars = Singleton<GameManager>.Instance.Settings.User.Stars;
        StarsObj.transform.Find("Text").GetComponent<Text>().text = stars.ToString();
				
		StarsObj.transform.Find("StarsNeededText").GetComponent<Text>().text = String.Format(Localer.GetText("StarsNeededForGates"), needed);
		

        // The current count turns red while it is below the need, for example 4 stars against 5
        // needed; equal or more shows white.
        if (stars < needed)
        {
            StarsObj.transform.Find("Text").GetComponent<Text>().color = Color.red;
        }
        else
        {
            StarsObj.transform.Find("Text").GetComponent<Text>().color = Color.white;
        }
    }


    /// <summary>
    /// Обновить информацию о значках.
    /// </summary>
    private void UpdateBadges(int needed)
    {
        int badges = Singleton<GameManager>.Instance.Settings.User.Badges;
        BadgesObj.transform.Find("Text").GetComponent<Text>().text = badges.ToString();
		

		BadgesObj.transform.Find("BadgesNeededText").GetComponent<Text>().text = String.Format(Localer.GetText("BadgesNeededForGates"), needed);
       

        if (badges < needed)
        {
            BadgesObj.transform.Find("Text").GetComponent<Text>().color = Color.red;
        }
        else
        {
            BadgesObj.transform.Find("Text").GetComponent<Text>().color = Color.white;
        }
    }
	public override void ReInit()
	{
		base.ReInit();
	}


    void Awake()
    {
        // Paired with the removal in OnDestroy, so a destroyed popup no longer receives gate
        // events.
        EventManager.OnShowGatePopupEvent += OnShowGatePopupEvent;
		
    }

    void OnDestroy()
    {
        EventManager.OnShowGatePopupEvent -= OnShowGatePopupEvent;
    }

    public Vector3 ConvertPositionFromGameToScreenSpace(Vector3 localPos)
    {
        Vector3 result = Camera.main.WorldToScreenPoint(localPos);
        return result;
    }


    public void ButtonOpenGateOnClick()
    {
        // Needs a gate to be held, and Hide nulls _gate, so Hide comes last.
        MapGate gate = _gate.GetComponent<MapGate>();

        // Progress 2 is written for this GateId before OpenGate runs.
        Singleton<GameManager>.Instance.Settings.User.MapGatesProgress[_gateData.GateId] = 2;
        gate.OpenGate();

        MapScript MapScript = Camera.main.transform.GetComponent<MapScript>();
        // The map is told of the unlock with the gate's point id; the other arguments are zeros.
        MapScript.SetMapValue(MapValueType.MVT_GateUnlocked, 0, 0f, gate.GetPointId(), new Vector2());

		
        Hide();
    }
}
