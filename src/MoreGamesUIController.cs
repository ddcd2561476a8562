/*
 * Shows a paged carousel of other games, one page per entry in GameData.MoreGamesLinks. The
 * authored "Cont" child is page 0 and is cloned for every other page. Page i loads its banner,
 * screenshot and localized text by index i. Paging cross-fades CanvasGroups and keeps the arrow
 * buttons in step, and Download opens the link for the current page.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class MoreGamesUIController : BaseUIController
{
    /// <summary>
    /// Fade duration in seconds for each page change.
    /// </summary>
    const float CHANGE_SPEED = 0.25f;

    /// <summary>
    /// One group per page in link order, so a group's index is also its index in MoreGamesLinks.
    /// </summary>
    private List<CanvasGroup> Groups ;

    private int _currentPage;
    private int _pagesCount;

    private GameObject _buttonLeft;
    private GameObject _buttonRight;

    private void Awake()
    {
        // The coroutine does all its work before its single yield, so setup finishes during Awake.
        StartCoroutine("SetImages");
    }

    private IEnumerator SetImages()
    {
        _pagesCount = Singleton<GameManager>.Instance.GameData.MoreGamesLinks.Count;
        _currentPage = 0;

        var tr = transform.Find("MoreGamesFon");
        _buttonLeft = tr.Find("ButtonScrollLeft").gameObject;
        _buttonRight = tr.Find("ButtonScrollRight").gameObject;

        var  groupPrefab = tr.Find("Cont").gameObject;
        Groups = new List<CanvasGroup>();
        Groups.Add(groupPrefab.GetComponent<CanvasGroup>());

        // Starts at 1 because the template already serves as page 0.
        for (int i = 1; i < _pagesCount; i++)
        {
            var group = Instantiate(groupPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            // SetParent keeps world position here, so the template's local position and scale are
            // copied right after.
            group.transform.SetParent(groupPrefab.transform.parent);
            group.transform.localPosition = groupPrefab.transform.localPosition;
            group.transform.localScale = groupPrefab.transform.localScale;
            var grp = group.GetComponent<CanvasGroup>();
            // Clones start hidden; the template keeps its own alpha until ResetPages runs.
            grp.alpha = 0;
            Groups.Add(grp);
        }
        UpdateButtons();

        for (int i = 0; i < Groups.Count; i++)
        {
            var trG = Groups[i].transform;
            var banner = trG.Find("Banner").GetComponent<Image>();
            banner.sprite = Resources.Load<Sprite>("art/Splash/MoreGamesBanner_" + i);
            banner.SetNativeSize();
            var screenshot = trG.Find("Screenshot").GetComponent<Image>();
            screenshot.sprite = Resources.Load<Sprite>("art/Splash/MoreGamesScreenshot_" + i);
            screenshot.SetNativeSize();
            var text = trG.Find("Text").GetComponent<Text>();
            text.text = Localer.GetText("MoreGamesBanner_" + i);
        }

        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
        yield return null;
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();
        ResetPages();
        return true;
    }

    /// <summary>
    /// Cancels any running fades first, so a late tween cannot overwrite the alpha values set here.
    /// </summary>
    private void ResetPages()
    {
        _currentPage = 0;
        for (int i = 0; i < Groups.Count; i++)
        {
            LeanTween.cancel (Groups[i].gameObject);
            Groups[i].alpha = 0;
        }
        if (Groups.Count > 0)
        {
            Groups[0].alpha = 1;
        }
        UpdateButtons();
    }

    public void ButtonCloseOnClick()
    {
        Hide();
    }

    public void ButtonDownloadOnClick()
    {
        Application.OpenURL(Singleton<GameManager>.Instance.GameData.MoreGamesLinks[_currentPage]);
    }

    public void ButtonScrollLeftOnClick()
    {
        ChangePage (-1);
    }

    public void ButtonScrollRightOnClick()
    {
        ChangePage(1);
    }

    /// <summary>
    /// A move outside 0..Count-1 is undone with no fade; for example, page 0 with -1 gives -1,
    /// which is then restored to 0.
    /// </summary>
    private void ChangePage( int dPage )
    {
        int prevPage = _currentPage;
        _currentPage += dPage;
        if (_currentPage < 0 || _currentPage >= Groups.Count)
        {
            _currentPage = prevPage;
            return;
        }

        Helpers.FadeOutCanvasGroup(Groups[prevPage].gameObject, Groups[prevPage], CHANGE_SPEED);
        Helpers.FadeInCanvasGroup(Groups[_currentPage].gameObject, Groups[_currentPage], CHANGE_SPEED);
        
        UpdateButtons();
    }

    /// <summary>
    /// With a single page, both arrow buttons are hidden.
    /// </summary>
    private void UpdateButtons()
    {
        if( _currentPage <= 0)
        {
            _buttonLeft.SetActive(false);
        }
        else
        {
            _buttonLeft.SetActive(true);
        }
        if (_currentPage >= Groups.Count - 1)
        {
            _buttonRight.SetActive(false);
        }
        else
        {
            _buttonRight.SetActive(true);
        }
    }

}
