/*
 * Popup offering four consumable horse items plus a link to the blacksmith form. InitPopup must
 * run before any show, because it fills the type-to-button map that UpdateButton indexes. Showing
 * refreshes every button from the user's item counts, enables raycasts and fades the alpha in.
 * Hiding disables raycasts, fades out and notifies the parent through OnClosePopup. Each item
 * button spends one item through Settings and redraws only that button. The click catcher can
 * close the popup only after a short delay following a show.
 */
using System.Collections.Generic;
using UnityEngine;
using static GameData;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HorseStaminaMeterPopup : MonoBehaviour {

    private const float SHOW_HIDE_SPEED = 0.2f;

    public bool IsShowing { get; set; }
    /// <summary>
    /// Built by InitPopup from child transforms; Transform.Find returns null for a missing child,
    /// which would fail later when UpdateButton uses the entry.
    /// </summary>
    private Dictionary<CraftItemType, Transform> _buttons;
    /// <summary>
    /// False for 0.05 s after each show; OnClicksCatcherClick ignores clicks while it is false.
    /// </summary>
    private bool _canClose;
    private CraftItemType _itemType;

    public void InitPopup() {
        _buttons = new Dictionary<CraftItemType, Transform>();
        _buttons.Add(CraftItemType.Saddle, transform.Find("SaddleButton"));
        _buttons.Add(CraftItemType.Horseshoe, transform.Find("HorseshoeButton"));
        _buttons.Add(CraftItemType.Reins, transform.Find("ReinsButton"));
        _buttons.Add(CraftItemType.Brush, transform.Find("BrushButton"));
    }

    private void UpdateAllButtons() {
        UpdateButton(CraftItemType.Saddle);
        UpdateButton(CraftItemType.Horseshoe);
        UpdateButton(CraftItemType.Reins);
        UpdateButton(CraftItemType.Brush);

        var blacksmithButton = transform.Find("ButtonToBlacksmith");
        var blacksmithButtonUIButton = blacksmithButton.GetComponent<UIButton>();
        var userNameButtonColorizer = blacksmithButton.GetComponent<UserNameButtonColorizer>();
        // The blacksmith link is usable only once the user's upgrade progress has a "Blacksmith"
        // key, whatever its value.
        if (Singleton<GameManager>.Instance.Settings.User.UpgradesProgress.ContainsKey("Blacksmith")) {
            blacksmithButtonUIButton.Enable();
            userNameButtonColorizer.Activate();
        } else {
            blacksmithButtonUIButton.Disable();
            userNameButtonColorizer.Deactivate();
        }
    }

    private void UpdateButton(CraftItemType atype) {
        var count = Singleton<GameManager>.Instance.Settings.User.HorseItems[atype];
        var button = _buttons[atype];
        // A count of exactly zero blanks the label instead of showing "0"; any count at or below
        // zero disables the button.
        if (count == 0) {
            button.Find("CountText").GetComponent<Text>().text = string.Empty;
        } else {
            button.Find("CountText").GetComponent<Text>().text = count.ToString();
        }
        if (count > 0) {
            button.GetComponent<UIButton>().Enable();
            // AllowInteractableAfterAntiClick is kept in step with the enabled state, so a
            // disabled item button stays non-interactable.
            button.GetComponent<UIButton>().AllowInteractableAfterAntiClick = true;
        } else {
            button.GetComponent<UIButton>().Disable();
            button.GetComponent<UIButton>().AllowInteractableAfterAntiClick = false;
        }
    }

    public void HideForce() {
        LeanTween.cancel(gameObject);
        IsShowing = false;
        transform.GetComponent<CanvasGroup>().alpha = 0.0f;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void ShowForce() {
        transform.localScale = new Vector3(1f, 1f, 1f);
        LeanTween.cancel(gameObject);
        IsShowing = true;
        UpdateAllButtons();
        transform.GetComponent<CanvasGroup>().alpha = 1.0f;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
        ReInit();
        _canClose = false;
        Invoke("SetCanClose", 0.05f);
    }

    public void ShowPopup() {
        // Drops a pending SetCanClose from an earlier show, so the close delay counts from this
        // call.
        CancelInvoke();
        transform.localScale = new Vector3(1f, 1f, 1f);
        LeanTween.cancel(gameObject);
        IsShowing = true;
        UpdateAllButtons();
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;

        // The fade length scales with the distance left: from alpha 0.5 the fade-in takes 0.2 *
        // 0.5 = 0.1 s, so a fade that was interrupted resumes at the same speed.
        float alpha = SHOW_HIDE_SPEED * (1.0f - gameObject.GetComponent<CanvasGroup>().alpha);
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1.0f, alpha).setOnUpdate((float val) => {
                gameObject.GetComponent<CanvasGroup>().alpha = val;
            });
        ReInit();
        _canClose = false;
        Invoke("SetCanClose", 0.05f);
    }

    private void SetCanClose() {
        _canClose = true;
    }

    public void HidePopup() {
        CancelInvoke();
        LeanTween.cancel(gameObject);
        IsShowing = false;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // From full alpha the fade-out takes 0.2 s; from alpha 0 it takes no time at all.
        float alpha = SHOW_HIDE_SPEED * gameObject.GetComponent<CanvasGroup>().alpha;
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0.0f, alpha).setOnUpdate((float val) => {
                gameObject.GetComponent<CanvasGroup>().alpha = val;
            });

        // SendMessage with default options logs an error if nothing on the parent handles
        // OnClosePopup.
        transform.parent.SendMessage("OnClosePopup");
    }

    public void SaddleButtonOnClick() {
        Singleton<GameManager>.Instance.Settings.UseHorseItem(CraftItemType.Saddle);
        // Only this button is redrawn after the use; the other counts and the blacksmith button
        // keep their state.
        UpdateButton(CraftItemType.Saddle);
    }

    public void HorseshoeButtonOnClick() {
        Singleton<GameManager>.Instance.Settings.UseHorseItem(CraftItemType.Horseshoe);
        UpdateButton(CraftItemType.Horseshoe);
    }

    public void ReinsButtonOnClick() {
        Singleton<GameManager>.Instance.Settings.UseHorseItem(CraftItemType.Reins);
        UpdateButton(CraftItemType.Reins);
    }

    public void BrushButtonOnClick() {
        Singleton<GameManager>.Instance.Settings.UseHorseItem(CraftItemType.Brush);
        UpdateButton(CraftItemType.Brush);
    }

    public void ButtonToBlacksmithOnClick() {
        // HidePopup also sends OnClosePopup to the parent before the blacksmith form is requested.
        HidePopup();
        var data = new EventData(TriggerEventId.OnOpenFormNeededEvent);
        data.Data["form"] = UIConsts.FORM_ID.BLACKSMITH;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    public void ReInit() {
    }

    public void OnClicksCatcherClick() {
        // Clicks count only while shown and after the 0.05 s post-show guard has passed.
        if (IsShowing) {
            if (_canClose) {
                HidePopup();
            }
        }
    }
}
