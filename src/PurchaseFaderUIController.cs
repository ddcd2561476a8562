/*
 * Darkens the screen with a semi-transparent fader while a store purchase runs, and removes it
 * when OnHidePurchaseFaderEvent arrives. Show and Hide tween the UIFader alpha between 0 and 0.9
 * and keep _isHiding true while a tween runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseFaderUIController : BaseUIController
{
    protected override void Awake()
    {
        base.Awake();
        // Subscribed in Awake and removed in OnDestroy, so hide requests arrive even while the
        // fader is inactive.
        EventManager.OnHidePurchaseFaderEvent += OnHideEvent;
        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.OnHidePurchaseFaderEvent -= OnHideEvent;
    }

    public override bool OpenForm(EventData e)
    {
        return true;
    }

    public override void Show()
    {
        _isHiding = true;
        // Zeroing both offsets stretches the fader to fill its parent's rect.
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        Reset();

        var fader = transform.Find("UIFader");
        var faderImage = fader.GetComponent<Image>();
        LeanTween.value(gameObject, 0f, 0.9f, UIConsts.SHOW_TWEEN_TIME)
        .setOnUpdate((float val) =>
        {
            faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, val);
        })
        .setOnComplete(() =>
        {
            _isHiding = false;
            OnShowed();
        });
    }

    private void OnHideEvent(EventData eData)
    {
        Hide();
    }

    public override void Hide()
    {
        _isHiding = true;

        // The hide is announced with this form's id before the fade starts; the object is
        // deactivated only when the fade-out completes.
        EventData hideEvent = new EventData("OnHideWindowEvent");
        hideEvent.Data["form"] = FormID;
        GameManager.Instance.EventManager.CallOnHideWindowEvent(hideEvent);

        var fader = transform.Find("UIFader");
        var faderImage = fader.GetComponent<Image>();
        LeanTween.value(gameObject, 0.9f, 0f, UIConsts.SHOW_TWEEN_TIME)
        .setOnUpdate((float val) =>
        {
            faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, val);
        })
        .setOnComplete(() =>
        {
            gameObject.SetActive(false);
            Active = false;
            _isHiding = false;
            OnHided();
        });
    }
}
