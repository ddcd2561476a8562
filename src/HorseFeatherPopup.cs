/*
 * Offers to spend a phoenix feather to revive a dying horse, fading its CanvasGroup in and out
 * with LeanTween. Opening refreshes the feather count and localized text and allows closing only
 * after a 0.05-second delay; Update then hides it on any mouse release outside it. Hiding first
 * raises the feather popup event with state -1. The feather button opens the shop's feathers tab
 * when none are left, otherwise spends one, revives the horse and plays an effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorseFeatherPopup : MonoBehaviour
{
    private const float SHOW_HIDE_SPEED = 0.2f;

    private Transform _button;

    public bool IsShowing { get; set; }

    public void InitPopup()
    {
        _button = transform.Find("FeatherButton");
        transform.localScale = new Vector3(1f, 1f, 1f);
    }

    private void UpdateButton()
    {
        // The count shows white when at least one feather is available and red at zero.
        int current = GameManager.Instance.Settings.User.Feathers;
        _button.Find("CountText").GetComponent<Text>().text = current.ToString();
        if(current > 0)
        {
            _button.Find("CountText").GetComponent<Text>().color = Color.white;
        }
        else
        {
            _button.Find("CountText").GetComponent<Text>().color = Color.red;
        }
    }

    public void HideForce()
    {
        LeanTween.cancel(gameObject);
        IsShowing = false;
        // Raycasts are blocked off together with alpha 0 so the invisible popup cannot catch
        // clicks.
        transform.GetComponent<CanvasGroup>().alpha = 0;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void ShowForce()
    {
        LeanTween.cancel(gameObject);
        IsShowing = true;
        UpdateButton();
        transform.GetComponent<CanvasGroup>().alpha = 1f;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
        ReInit();

        // Closing is disabled for 0.05 seconds so a mouse release at the moment of opening does
        // not hide it again at once.
        _canClose = false;
        Invoke("SetCanClose", 0.05f);
    }

    private void SetCanClose()
    {
        _canClose = true;
    }

    public void ShowPopup()
    {
        // Already visible: only re-arms the close delay and leaves the fade and text alone.
        if (IsShowing)
        {
            _canClose = false;
            Invoke("SetCanClose", 0.05f);
            return;
        }

        // CancelInvoke drops any pending SetCanClose before a fresh one is scheduled.
        CancelInvoke();
        _canClose = false;
        Invoke("SetCanClose", 0.05f);

        transform.localScale = new Vector3(1f, 1f, 1f);

        LeanTween.cancel(gameObject);
        IsShowing = true;
        UpdateButton();
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;

        // Duration scales with the distance left to fade: from alpha 0.5 it takes 0.2 * 0.5 = 0.1
        // seconds, and from 0 the full 0.2.
        float speed = SHOW_HIDE_SPEED * (1 - gameObject.GetComponent<CanvasGroup>().alpha);
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1f, speed)
            .setOnUpdate(
            delegate (float val)
            {
                gameObject.GetComponent<CanvasGroup>().alpha = val;
            }
            );
        ReInit();
    }

    public void HidePopup()
    {
        CancelInvoke();
        EventData eventData = new EventData("OnHorseFeatherPopupEvent");
        eventData.Data["state"] = -1;
        GameManager.Instance.EventManager.CallOnHorseFeatherPopupEvent(eventData);

        LeanTween.cancel(gameObject);
        IsShowing = false;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // Same scaling as ShowPopup: from alpha 1 the fade-out takes 0.2 seconds, and from 0.25 it
        // takes 0.05.
        float speed = SHOW_HIDE_SPEED * gameObject.GetComponent<CanvasGroup>().alpha;
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0f, speed)
            .setOnUpdate(
            delegate (float val)
            {
                gameObject.GetComponent<CanvasGroup>().alpha = val;
            }
            );
    }

    public void FeatherButtonOnClick()
    {
        // The popup hides first in both branches.
        HidePopup();
        int _currentFeathers = GameManager.Instance.Settings.User.Feathers;
        if (_currentFeathers <= 0)
        {
            EventData eventData = new EventData("OnOpenFormNeededEvent");
            eventData.Data["tab"] = "feathers";
            eventData.Data["form"] = UIConsts.FORM_ID.SHOP;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
        }
        else
        {
            MusicManager.playSound("horse");
            // Spends one feather, reports it to analytics, revives through settings, then spawns
            // the effect two levels up the hierarchy, outside the popup and its dock.
            GameManager.Instance.Settings.User.Feathers--;
            MelvedexAnalyticsWrapper.SpendResource(
                ItemSlotUIController.ShopRewardType.Pheather.ToString(),
                1,
                "HorseRevive",
                GameData.ShopItemType.PhoenixFeather.ToString());
            GameManager.Instance.Settings.ReviveHorse();
            var eff = (GameObject)Instantiate(Resources.Load("Prefabs/Map/PhoenixFeatherEffect"));
            eff.transform.SetParent(transform.parent.parent, false);
            eff.transform.localPosition = new Vector3(0, 0, 0);
            eff.transform.SetAsLastSibling();
            // Switching the new effect off and on re-runs its enable logic after it has been
            // positioned.
            eff.SetActive(false);
            eff.SetActive(true);
        }
    }

    public void ReInit()
    {
        //set locale text
        Text textComponent = transform.Find("Text").GetComponent<Text>();
        textComponent.text = Localer.GetText("HorseFeatherPopupText");
    }

    #region Auto Hide
    /// <summary>
    /// _isOver is set by OnEnterPopup and OnExitPopup and keeps releases over the popup from
    /// closing it.
    /// </summary>
    private bool _isOver = false;
    private bool _canClose;

    private void OnEnterPopup()
    {
        _isOver = true;
    }

    private void OnExitPopup()
    {
        _isOver = false;
    }

    void Update ()
    {
        // Any left mouse release while shown, after the close delay and away from the popup, hides
        // it.
        if (IsShowing && _canClose && !_isOver && Input.GetMouseButtonUp(0))
        {
            HidePopup();
        }
    }
    #endregion

    void Start()
    {
        transform.localScale = Vector3.one;
    }
}
