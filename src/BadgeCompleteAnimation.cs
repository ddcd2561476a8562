/*
 * Shows a count that floats up to local height 110 over 4.5 seconds, fading in quickly and fading
 * out from 3.3 seconds on.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeCompleteAnimation : MonoBehaviour
{
    public GameObject AContainer;
    public Text AText;

    public void PlayAnimation(int count)
    {
        AText.text = count.ToString();
        LeanTween.moveLocalY(AContainer, 110.0f, 4.5f);

        CanvasGroup group = AContainer.GetComponent<CanvasGroup>();
        // Alpha starts at 0 so the fade-in begins from invisible on every call.
        group.alpha = 0;

        Helpers.FadeInCanvasGroup(AContainer, group, 0.2f, true);
        Invoke("Hide", 3.3f);
    }

    void Hide()
    {
        CanvasGroup group = AContainer.GetComponent<CanvasGroup>();
        Helpers.FadeOutCanvasGroup(AContainer, group, 0.5f, false);
    }
}
