/*
 * Floating "+n" label that fades in, rises, then fades out and destroys itself. Start clears the
 * text alpha, and StartAnimation runs the timed sequence.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HeartDockPlusPopup : MonoBehaviour
{
    public Text CounterText;

    // Use this for initialization
    void Start()
    {
        Color endColor = CounterText.color;
        endColor.a = 0;
        CounterText.color = endColor;
    }

    public void StartAnimation()
    {
        StartCoroutine(StartPopupAnimationCoroutine());
    }

    public void SetAmount(int amount)
    {
        // Positive amounts get a plus sign, so 3 shows "+3" while 0 and -2 show as they are.
        if (amount > 0)
            CounterText.text = string.Format("+{0}", amount);
        else CounterText.text = amount.ToString();
    }

    private IEnumerator StartPopupAnimationCoroutine()
    {
        LeanTween.textAlpha(CounterText.GetComponent<RectTransform>(), 1, 0.5f);
        LeanTween.moveLocalY(CounterText.gameObject, 20, 2f);
        yield return new WaitForSeconds(2f);
        CanvasGroup canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
        LeanTween.value(this.gameObject, 1f, 0f, 0.5f).setOnUpdate(
            delegate(float val)
            {
                canvasGroup.alpha = val;
            });
        // Destroying after 1 s leaves time for the 0.5 s fade to finish.
        Destroy(this.gameObject, 1f);
    }
}
