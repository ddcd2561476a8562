/*
 * Moves the container up to local Y 110 over 4.5 seconds and fades it in, then 3.3 seconds later
 * fades it out and destroys this object.
 */
using UnityEngine;

public class PlusCommedationAnim : MonoBehaviour
{
	public GameObject AContainer;

	public void PlayAnimation()
	{
		LeanTween.moveLocalY(AContainer, 110f, 4.5f);
		CanvasGroup component = AContainer.GetComponent<CanvasGroup>();
		component.alpha = 0f;
		Helpers.FadeInCanvasGroup(AContainer, component, 0.2f, true);
		base.Invoke("Hide", 3.3f);
	}

	private void Hide()
	{
		CanvasGroup component = AContainer.GetComponent<CanvasGroup>();
		Helpers.FadeOutCanvasGroup(AContainer, component, 0.5f, false);
		// The 0.6-second delay outlasts the 0.5-second fade-out, so the fade can finish before
		// destruction.
		Object.Destroy(base.gameObject, 0.6f);
	}
}
