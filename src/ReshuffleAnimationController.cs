/*
 * Shows a reshuffle notice for two seconds and then hides it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ReshuffleAnimationController : BaseUIController
{
    public override bool OpenForm(EventData e)
    {
        TryRescale();
        return true;
    }

    private void Enable()
    {

    }

    private void Disable()
    {

    }

    /// <summary>
    /// This method is private and not an override, so only code inside this class reaches it; the
    /// coroutine shows the window through base.Show and calls Hide after the wait.
    /// </summary>
    private void Show()
    {
        StartCoroutine(AnimateReshuffleText());
    }

    private IEnumerator AnimateReshuffleText()
    {
        base.Show();
        yield return new WaitForSeconds(2f);
        Hide();
    }

    void Start()
    {
        ReInit();
        gameObject.SetActive(false);
    }

    public override void ReInit()
    {
        base.ReInit();
    }
}
