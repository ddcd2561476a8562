/*
 * Drives a floating button that appears beside an obstacle and reports clicks on it. A show event
 * reactivates the object, places it at the given point kept inside the canvas, and fades it in. A
 * click raises the click event with the remembered obstacle id. A hide event fades the button out,
 * clears the id, then parks it at STARTING_POSITION and deactivates it. Subscriptions live in
 * Awake and OnDestroy rather than enable and disable, so the button still hears the show event
 * after hide has deactivated it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObstacleMoveButton : MonoBehaviour
{
    private UnityEngine.UI.Image _image;
    private const float HIDE_SHOW_BUTTON_TIME = 0.2f;
    /// <summary>
    /// -1 means no obstacle. It is set in Start and on hide, and clicks do nothing while it is -1.
    /// </summary>
    private int _lastShownObstacleId;
    private Canvas _canva;
    private RectTransform _rectTransform;
    /// <summary>
    /// The parked local position at the top of the design resolution, used at Start and after
    /// hiding.
    /// </summary>
    private static Vector3 STARTING_POSITION = new Vector3(0, UIConsts.DESIGN_RESOLUTION.y);

    void Awake()
    {
        EventManager.OnShowObstacleMoveButtonEvent += OnShowObstacleMoveButtonEvent;
        EventManager.OnHideObstacleMoveButtonEvent += OnHideObstacleMoveButtonEvent;
    }

    void OnDestroy()
    {
        EventManager.OnShowObstacleMoveButtonEvent -= OnShowObstacleMoveButtonEvent;
        EventManager.OnHideObstacleMoveButtonEvent -= OnHideObstacleMoveButtonEvent;
    }

    void OnShowObstacleMoveButtonEvent(EventData e)
    {
        // After the level-win trigger, the button is neither shown nor clickable.
        if (Singleton<GameManager>.Instance.Player.LastLevelWinTrigger)
        {
            return;
        }

        gameObject.SetActive(true);
        // "x" and "y" must be boxed floats, because unboxing any other type throws
        // InvalidCastException.
        Vector3 targetPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        _lastShownObstacleId = (int)e.Data["obstacleId"];
        ClampPositionIntoScreen(targetPos);
        var color = _image.color;
        // Cancelling stops a pending hide tween, whose completion would park and deactivate the
        // button just shown.
        LeanTween.cancel(gameObject);
        // The tween changes alpha on a copy of the colour struct and writes that copy back on each
        // update.
        LeanTween.value(gameObject, color.a, 1f, HIDE_SHOW_BUTTON_TIME).setOnUpdate((float val) =>
        {
            color.a = val;
            _image.color = color;
        });
    }

    public void OnButtonClicked()
    {
        if (Singleton<GameManager>.Instance.Player.LastLevelWinTrigger)
        {
            return;
        }
        if (_lastShownObstacleId >= 0)
        {
            EventData donation = new EventData("OnObstacleMoveButtonClickedEvent");
            donation.Data["obstacleId"] = _lastShownObstacleId;
            Singleton<GameManager>.Instance.EventManager.CallOnObstacleMoveButtonClickedEvent(donation);
        }
    }

    void OnHideObstacleMoveButtonEvent(EventData e)
    {
        var color = _image.color;
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, color.a, 0f, HIDE_SHOW_BUTTON_TIME).setOnUpdate((float val) =>
        {
            color.a = val;
            _image.color = color;
        }).setOnComplete(() =>
        {
            transform.localPosition = STARTING_POSITION;
            gameObject.SetActive(false);
        });
        // The id is cleared at once, so clicks during the fade-out are ignored.
        _lastShownObstacleId = -1;
    }

    /// <summary>
    /// Places the button, then measures its edges from size and pivot against half the canvas size,
    /// with the horizontal bound cut to 85%. Example: a 1080x1920 canvas gives bounds (459, 960). A
    /// 200-high button with pivot 0.5 at y 900 has its top at 1000, so y moves down by 40 to 860.
    /// Edges are measured once, before any shift. Right and upper-left use 80% of the horizontal
    /// bound, which is 367.2.
    /// </summary>
    private void ClampPositionIntoScreen(Vector3 pos)
    {
        _rectTransform.anchoredPosition3D = pos;

        Vector2 clampPos = _canva.GetComponent<RectTransform>().sizeDelta / 2;
        clampPos.x = clampPos.x * 0.85f;

        float currentPosUpSize = _rectTransform.anchoredPosition3D.y + _rectTransform.sizeDelta.y * _rectTransform.pivot.y;
        float currentPosDownSize = _rectTransform.anchoredPosition3D.y - _rectTransform.sizeDelta.y * _rectTransform.pivot.y;
        float currentPosRightSize = _rectTransform.anchoredPosition3D.x + _rectTransform.sizeDelta.x * _rectTransform.pivot.x;
        float currentPosLeftSize = _rectTransform.anchoredPosition3D.x - _rectTransform.sizeDelta.x * _rectTransform.pivot.x;

        if (currentPosUpSize > clampPos.y)
        {
            pos.y += clampPos.y - currentPosUpSize;
        }

        if (currentPosDownSize < -clampPos.y)
        {
            pos.y += Mathf.Abs(currentPosDownSize) - clampPos.y;
        }

        if (currentPosRightSize > clampPos.x)
        {
            pos.x += clampPos.x * 0.8f - currentPosRightSize;
        }

        // The upper half keeps a wider left margin than the lower half. The test uses y after the
        // vertical shift, and y exactly 0 matches neither case.
        if (pos.y > 0 && currentPosLeftSize < -clampPos.x * 0.8f)
        {
            pos.x += Mathf.Abs(currentPosLeftSize) - clampPos.x * 0.8f;
        }

        if (pos.y < 0 && currentPosLeftSize < -clampPos.x)
        {
            pos.x += Mathf.Abs(currentPosLeftSize) - clampPos.x;
        }

        _rectTransform.anchoredPosition3D = pos;
    }

    
    void Start()
    {
        transform.localPosition = STARTING_POSITION;
        _image = GetComponent<UnityEngine.UI.Image>();
        var color = _image.color;
        color.a = 0;
        _image.color = color;
        _lastShownObstacleId = -1;
        _canva = GetComponentInParent<Canvas>();
        _rectTransform = GetComponent<RectTransform>();
    }
}
