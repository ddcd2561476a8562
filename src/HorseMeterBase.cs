/*
 * Shared logic for the horse gauges: a row of 15 coloured sticks whose visible count follows a
 * fraction from 0 to 1. CreateSticks lays a full grey row as the empty background, then a coloured
 * row on top in red, orange, yellow, green order. UpdateMeterForce sets the count instantly, while
 * UpdateMeter records a target and TryAddOrRemoveStick steps one stick every 0.05 seconds until it
 * is reached. StartMeter must run before CreateSticks because it finds Base.
 */
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class HorseMeterBase : MonoBehaviour
{
    protected const float STICKS_DX = 5;
    protected const int RED_STICKS = 3;
    protected const int YELLOW_STICKS = 4;
    protected const int ORANGE_STICKS = 4;
    protected const int GREEN_STICKS = 4;
    /// <summary>
    /// 3 + 4 + 4 + 4 gives 15 sticks.
    /// </summary>
    public const int ALL_STICKS = RED_STICKS + YELLOW_STICKS + ORANGE_STICKS + GREEN_STICKS;
    protected const float STICKS_REFILL_SPEED = 0.05f;

    public Sprite RedStick;
    public Sprite YellowStick;
    public Sprite OrangeStick;
    public Sprite GreenStick;
    public Sprite GreyStick;

    protected Transform _base;

    protected Transform _sticks_container;
    protected List<GameObject> _sticks;
    protected int _currentSticks;
    protected int _sticksNeeded;

    protected Transform _button;

    protected bool _showindSomething;

    #region MonoBehaviour functions

    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Update meter with new value
    /// </summary>
    protected void OnMeterChanged(EventData e)
    {
        float norm = (float)e.Data["norm"];
        UpdateMeter(norm);
    }

    protected void Start()
    {
        StartMeter();
    }


    #endregion

    protected void CreateSticks()
    {
        _sticks_container = _base.Find("SticksContainer");
        _sticks = new List<GameObject>();

        //create invisible
        float curr_x = 0;
        for (int i = 0; i < ALL_STICKS; i++)
        {
            CreateStick(ref curr_x, GreyStick);
        }
        //create sticks RED
        curr_x = 0;
        for (int i = 0; i < RED_STICKS; i++)
        {
            _sticks.Add(CreateStick(ref curr_x, RedStick));
        }
        for (int i = 0; i < ORANGE_STICKS; i++)
        {
            _sticks.Add(CreateStick(ref curr_x, OrangeStick));
        }
        for (int i = 0; i < YELLOW_STICKS; i++)
        {
            _sticks.Add(CreateStick(ref curr_x, YellowStick));
        }
        for (int i = 0; i < GREEN_STICKS; i++)
        {
            _sticks.Add(CreateStick(ref curr_x, GreenStick));
        }
    }
    protected GameObject CreateStick(ref float x, Sprite sprite)
    {
        GameObject img_go = new GameObject();
        img_go.AddComponent<RectTransform>();
        img_go.AddComponent<CanvasRenderer>();
        Image img_img = img_go.AddComponent<Image>();
        img_img.sprite = sprite;
        // Each stick takes its sprite's native size and is placed STICKS_DX to the right of the
        // previous one, so 15 sticks start at x 0 through 70.
        img_img.SetNativeSize();
        img_go.transform.SetParent(_sticks_container);
        img_go.transform.localPosition = new Vector3(x, 0, -0.1f);
        img_go.transform.localScale = Vector3.one;
        x += STICKS_DX;

        return img_go;
    }

    protected void StartMeter()
    {
        _base = transform.Find("Base");
        _button = _base.Find("PlusButton");
        _currentSticks = ALL_STICKS;
        _sticksNeeded = ALL_STICKS;
    }

    protected void UpdateMeterBase(float norm)
    {
        // Rounds to the nearest stick: norm 0.5 gives 15 * 0.5 + 0.5 = 8 after truncation, and
        // norm 0.1 gives 2.
        int sticksNeeded = (int)(ALL_STICKS * norm + 0.5f);
        if (sticksNeeded!=_sticksNeeded)
        {
            _sticksNeeded = sticksNeeded;
            Invoke("TryAddOrRemoveStick", STICKS_REFILL_SPEED);
        }
    }

    protected virtual void UpdateMeter(float norm)
    {
        UpdateMeterBase(norm);
   }

    protected void UpdateMeterForce(float norm)
    {
        // Only negative input is clamped.
        if (norm < 0)
        {
            norm = 0;
        }
        _currentSticks = (int)(ALL_STICKS * norm + 0.5f);
        _sticksNeeded = _currentSticks;
        for (int i = 0; i < _sticks.Count; i++)
        {
            // Sticks before the target index are shown, the rest hidden.
            _sticks[i].SetActive(i < _sticksNeeded);
        }
    }

    /// <summary>
    /// Call when PlusButton on click
    /// </summary>
    public virtual void PlusButtonOnClick()
    {
    }

    protected virtual void ShowMeter()
    {
        LeanTween.cancel(_base.gameObject);
        LeanTween.value(_base.gameObject, _base.gameObject.GetComponent<CanvasGroup>().alpha, 1f, 0.3f)
            .setOnUpdate(delegate (float val)
            {
                _base.gameObject.GetComponent<CanvasGroup>().alpha = val;
            }
        );
    }

    protected virtual void HideMeterForce()
    {
        _base.GetComponent<CanvasGroup>().alpha = 0;
    }

    private void TryAddOrRemoveStick()
    {
        // Growing shows the stick at _currentSticks and shrinking hides the last shown one; each
        // step reschedules itself until the count matches the target.
        if (_sticksNeeded > _currentSticks)
        {
            _sticks[_currentSticks].SetActive(true);
            _currentSticks++;
            if (_sticksNeeded != _currentSticks)
            {
                Invoke("TryAddOrRemoveStick", STICKS_REFILL_SPEED);
            }
        }
        else if (_sticksNeeded < _currentSticks)
        {
            _sticks[_currentSticks - 1].SetActive(false);
            _currentSticks--;
            if (_sticksNeeded != _currentSticks)
            {
                Invoke("TryAddOrRemoveStick", STICKS_REFILL_SPEED);
            }
        }
    }

    public bool IsOpened()
    {
        // Only an alpha of exactly 1 counts, so plus clicks are ignored while the gauge is hidden
        // or still fading in.
        return _base.GetComponent<CanvasGroup>().alpha == 1;
    }
}
