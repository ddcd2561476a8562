/*
 * Popup that spends one feather to refill lives to the maximum, or opens the shop's feathers tab
 * when the user has none. InitPopup must run first to cache the button. Show, hide and
 * close-on-outside-release follow the same pattern as the lives-ask popup. A spend logs the
 * feather used and the lives gained to analytics before changing any values. It then decrements
 * feathers, sets lives to the maximum, raises the lives-changed event and spawns the feather
 * effect.
 */
using UnityEngine;
using static GameData;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LivesFeatherPopup : MonoBehaviour {

    private const float SHOW_HIDE_SPEED = 0.2f;

    public bool IsShowing { get; set; }
    private Transform _button;
    private bool _isOver;
    private bool _canClose;

    public void InitPopup() {
        _button = transform.Find("FeatherButton");
    }

    private void UpdateButton() {
        var count = Singleton<GameManager>.Instance.Settings.User.Feathers;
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
        // Unlike LivesAskPopup, the close guard restarts before the IsShowing check, so even a
        // repeated show blocks closing for another 0.05 s.
        CancelInvoke();
        _canClose = false;
        Invoke("SetCanClose", 0.05f);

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
    }

    public void HidePopup() {
        LeanTween.cancel(gameObject);
        // Cancels a pending SetCanClose; the next show starts the guard again.
        CancelInvoke();
        IsShowing = false;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // A hide from alpha 1 takes 0.2 s; from alpha 0.25 it takes 0.05 s.
        float alpha = SHOW_HIDE_SPEED * gameObject.GetComponent<CanvasGroup>().alpha;
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0.0f, alpha).setOnUpdate((float val) => {
                gameObject.GetComponent<CanvasGroup>().alpha = val;
            });
    }

    private void SetCanClose() {
        _canClose = true;
    }

    public void FeatherButtonOnClick() {
        HidePopup();
        var pheathersCount = Singleton<GameManager>.Instance.Settings.User.Feathers;
        // Zero or negative feathers route to the shop; HidePopup has already run in both branches.
        if (pheathersCount <= 0) {
            var data = new EventData(TriggerEventId.OnOpenFormNeededEvent);
            data.Data["tab"] = "feathers";
            data.Data["form"] = UIConsts.FORM_ID.SHOP;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
        } else {
            MelvedexAnalyticsWrapper.SpendResource(
                ItemSlotUIController.ShopRewardType.Pheather.ToString(), 
                1,
                "LivesRestore",
                GameData.ShopItemType.PhoenixFeather.ToString());

            // Lives gained are logged as the shortfall before the refill: if MAX_LIVES_COUNT were
            // 5 with 2 lives left, 3 would be recorded.
            MelvedexAnalyticsWrapper.AddResource(
                "Live",
                Consts.MAX_LIVES_COUNT - Singleton<GameManager>.Instance.Settings.User.Lives,
                "LivesRestore",
                "LiveReward");

            // This runs after the analytics calls, because the next line overwrites Lives and the
            // logged amount must be read first.
            Singleton<GameManager>.Instance.Settings.User.Feathers--;

            Singleton<GameManager>.Instance.Settings.User.Lives = Consts.MAX_LIVES_COUNT;
            Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(null);
            var effectGO = (GameObject)Instantiate(Resources.Load("Prefabs/Map/PhoenixFeatherEffect"));
            // Parented to the popup's grandparent without keeping the world position, then
            // centered and moved last so it draws above its siblings.
            effectGO.transform.SetParent(transform.parent.parent, false);
            effectGO.transform.localScale = Vector3.one;
            effectGO.transform.localPosition = new Vector3(0f, 0f, 0f);
            effectGO.transform.SetAsLastSibling();
            effectGO.SetActive(false);
            effectGO.SetActive(true);
        }
    }

    public void ReInit() {
        Text text = transform.Find("Text").GetComponent<Text>();
        text.text = Localer.GetText("LivesFeatherPopupText");
    }

    private void OnEnterPopup() {
        _isOver = true;
    }

    private void OnExitPopup() {
        _isOver = false;
    }

    /// <summary>
    /// The same outside-release rule as in LivesAskPopup, using this popup's own hover flag.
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
