/*
 * Popup with one button that opens the ask-life flow, showing the user's feather count on that
 * button. InitPopup must run first to cache the button. ShowPopup is ignored while already
 * showing; otherwise it refreshes the count, fades in and sets the localized text. Closing happens
 * in Update: once the post-show delay has passed, a left mouse release while the pointer is not
 * over the popup hides it. The button opens friend selection in ask-life mode, or, with no invited
 * friends, an information dialog whose confirm opens the invite view.
 */
using UnityEngine;
using static GameData;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LivesAskPopup : MonoBehaviour {

    private const float SHOW_HIDE_SPEED = 0.2f;

    public bool IsShowing { get; set; }
    private Transform _button;
    /// <summary>
    /// Set by OnEnterPopup and OnExitPopup; while true, mouse releases do not close the popup.
    /// </summary>
    private bool _isOver;
    private bool _canClose;

    public void InitPopup() {
        _button = transform.Find("LiveButton");
    }

    private void UpdateButton() {
        var count = Singleton<GameManager>.Instance.Settings.User.Feathers;
        // The count is always shown, zero included: white when positive, red at zero or below.
        _button.Find("CountText").GetComponent<Text>().text = count.ToString();
        if (count > 0) {
            _button.Find("CountText").GetComponent<Text>().color = Color.white;
        } else {
            _button.Find("CountText").GetComponent<Text>().color = Color.red;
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
        UpdateButton();
        transform.GetComponent<CanvasGroup>().alpha = 1.0f;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
        ReInit();
        _canClose = false;
        Invoke("SetCanClose", 0.05f);
    }

    public void ShowPopup() {
        // The early return keeps a repeated show from restarting the fade or the close delay.
        if (IsShowing) {
            return;
        }

        transform.localScale = new Vector3(1f, 1f, 1f);
        LeanTween.cancel(gameObject);
        IsShowing = true;
        UpdateButton();
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;

        float alpha = SHOW_HIDE_SPEED * (1.0f - gameObject.GetComponent<CanvasGroup>().alpha);
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1.0f, alpha).setOnUpdate((float val) => {
                gameObject.GetComponent<CanvasGroup>().alpha = val;
            });
        ReInit();
        // Drops any earlier SetCanClose, so the 0.05 s guard counts from this show.
        CancelInvoke();
        _canClose = false;
        Invoke("SetCanClose", 0.05f);
    }

    public void HidePopup() {
        LeanTween.cancel(gameObject);
        IsShowing = false;
        CancelInvoke();
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // The fade-out length is proportional to the current alpha: at 0.6 it takes 0.12 s.
        float alpha = SHOW_HIDE_SPEED * gameObject.GetComponent<CanvasGroup>().alpha;
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0.0f, alpha).setOnUpdate((float val) => {
                gameObject.GetComponent<CanvasGroup>().alpha = val;
            });
    }

    private void SetCanClose() {
        _canClose = true;
    }

    public void LiveButtonOnClick() {
        // The popup is hidden in both branches before any form is requested.
        HidePopup();
        // With at least one invited friend the friend list opens directly; otherwise the user
        // first sees an information dialog.
        if (Singleton<GameManager>.Instance.Facebook.InvitedFriendsCount() > 0) {
            var data = new EventData(TriggerEventId.OnOpenFormNeededEvent);
            data.Data["form"] = UIConsts.FORM_ID.SELECTFRIENDS_WINDOW;
            data.Data["WindowMode"] = SelectFriendsUIController.WindowMode.AskLife;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
        } else {
            var data2 = new EventData(TriggerEventId.OnOpenFormNeededEvent);
            data2.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            data2.Data["type"] = "information_dialog";
            data2.Data["parameter"] = Localer.GetText("FB_NoInvitedFriends");
            // Runs only if the user confirms the dialog, then opens the friend window in invite
            // mode with the text used when there are no friends.
            data2.Data["callbackYes"] = (UnityEngine.Events.UnityAction)(() => {
                var data = new EventData(TriggerEventId.OnOpenFormNeededEvent);
                data.Data["form"] =  UIConsts.FORM_ID.SELECTFRIENDS_WINDOW;
                data.Data["WindowMode"] = SelectFriendsUIController.WindowMode.SendInvite;
                data.Data["NoFriendsMessage"] = Localer.GetText("FB_NoFacebookFriends");
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
            });
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data2);
        }
    }

    public void ReInit() {
        Text text = transform.Find("Text").GetComponent<Text>();
        text.text = Localer.GetText("LivesAskPopupText");
    }

    private void OnEnterPopup() {
        _isOver = true;
    }

    private void OnExitPopup() {
        _isOver = false;
    }

    /// <summary>
    /// Each condition must hold on the same frame: shown, past the guard, pointer outside, and the
    /// left button released.
    /// </summary>
    private void Update() {
        if (IsShowing) {
            if (_canClose) {
                if (!_isOver) {
                    if (Input.GetMouseButtonUp(0)) {
                        HidePopup();
                    }
                }
            }
        }
    }

}
