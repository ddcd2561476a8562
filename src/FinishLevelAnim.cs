/*
 * Plays the goal-achieved sequence on the level-finish UI and lets the player open the finish
 * window. The handler for the static event is added in Awake and removed in OnDestroy. It picks
 * one path from the event data keys: fade out and disable the finish button, show the button at
 * once, or run a coroutine. That coroutine slides in a popup, moves its check onto the button and
 * grows the button in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FinishLevelAnim : MonoBehaviour
{
    /// <summary>
    /// Duration in seconds of the popup slide-in, not a speed.
    /// </summary>
    private const float MOVE_SPEED = 0.5f;

    public GameObject Popup;
    public CanvasGroup PopupCanvasGroup;
    public GameObject PopupCheck;
    public GameObject PopupBackAndText;
    public GameObject FinishButton;

    // Use this for initialization
    void Awake()
    {
        EventManager.OnShowGoalAchievedPopup += OnShowGoalAchievedPopup;
    }

    void OnDestroy()
    {
        EventManager.OnShowGoalAchievedPopup -= OnShowGoalAchievedPopup;
    }

    private void OnShowGoalAchievedPopup(EventData e)
    {
        // Only the presence of each key is checked and its value is ignored; "HideButton" wins if
        // both keys are present.
        if (e.Data.ContainsKey("HideButton"))
        {
            Button finishButton = FinishButton.GetComponent<Button>();
            finishButton.interactable = false;
            MatchHelperTools.FadeOutCanvasGroup(finishButton.GetComponent<CanvasGroup>(), 0.2f);
        }
        else if (e.Data.ContainsKey("ShowButtonWothoutAnim"))
        {
            ShowButtonWithoutAnimation();
        }
        else
        {
            StartCoroutine(StartFinishLevelAnimationCoroutine());
        }
    }

    void Start()
    {
        FinishButton.SetActive(false);
        RectTransform rectTransform = this.GetComponent<RectTransform>();
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.offsetMin = Vector2.zero;
    }

    //--------------------------------------
    //  Actions
    //--------------------------------------
    private void FinishButtonOnClick()
    {
        // Invoke finds the method by name, so renaming ShowFinishWindow makes the click silently
        // do nothing; the form request follows after 0.1 s.
        Invoke("ShowFinishWindow", 0.1f);
    }

    //--------------------------------------
    //  Animations
    //--------------------------------------

    private void ShowFinishWindow()
    {
        EventData form = new EventData("OnOpenFormNeededEvent");
        form.Data["form"] = UIConsts.FORM_ID.FINISHLEVEL_WINDOW;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(form);
    }

    private IEnumerator StartFinishLevelAnimationCoroutine()
    {
        RectTransform popupRect = Popup.GetComponent<RectTransform>();
        LeanTween.value(Popup, popupRect.anchoredPosition3D, Vector3.zero, MOVE_SPEED).setOnUpdate(
            delegate (Vector3 pos)
            {
                popupRect.anchoredPosition3D = pos;
            }).setEase(LeanTweenType.easeOutBack);
        LeanTween.value(this.gameObject, 0, 1f, 0.25f).setOnUpdate(
            delegate(float val)
            {
                PopupCanvasGroup.alpha = val;
            });
        // Slide and fade-in finish within 0.5 s, then the popup holds for 3 s; the button starts
        // growing about 4.3 s after the sequence begins.
        yield return new WaitForSeconds(3f);
        CanvasGroup popupBackAndTextCanvasGroup = PopupBackAndText.GetComponent<CanvasGroup>();
        LeanTween.value(Popup, 1, 0, 1).setOnUpdate(
            delegate(float val)
            {
                popupBackAndTextCanvasGroup.alpha = val;
            });
        LeanTween.moveLocal(PopupCheck, FinishButton.transform.localPosition, 1).setEase(LeanTweenType.easeInOutBack);
        yield return new WaitForSeconds(1f);
        LeanTween.scale(PopupCheck, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack);
        // Waiting 0.3 s rather than the full 0.5 s shrink lets the button start growing while the
        // check is still shrinking.
        yield return new WaitForSeconds(0.3f);
        FinishButton.transform.localScale = Vector3.zero;
        FinishButton.SetActive(true);
        LeanTween.scale(FinishButton, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        Popup.SetActive(false);

        // The tutorial opens only while the user data does not yet mark it as shown.
        if (!GameManager.Instance.Settings.User.IsTutorialShowed("26"))
            GameManager.Instance.ShowTutorial("26", false);
    }

    private void ShowButtonWithoutAnimation()
    {
        PopupCanvasGroup.alpha = 1;
        FinishButton.SetActive(true);
        FinishButton.transform.localScale = Vector3.one;
    }
}
