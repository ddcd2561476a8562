/*
 * Shows the artifact sets spread over three pages and, when asked to check, plays a completion
 * animation for every set that can be finished. Start loads the item sprites and builds every set
 * object from the game data before the window is first opened. OpenForm then either runs the
 * completion sequence or opens directly on a chosen page. While that sequence runs,
 * _isInCompleteSequence blocks the close and scroll buttons. Closing hands control back to the
 * artifact-collected popup, which can show further queued finds.
 */
using System.Collections.Generic;
using static GameData;
using UnityEngine;
using UnityEngine.UI;

public class ArtefactsWindowUIController : BaseUIController
{
    private const int PAGES_COUNT = 3;
    private const float REWARD_ANIMATION_TIME = 3f;

    /// <summary>
    /// Sets grouped by page: _sets[page][slot], filled by CreatePages with up to three sets per
    /// page.
    /// </summary>
    private List<List<ArtefactSet>> _sets;
    private int _currentPage = -1;

    private GameObject _buttonScrollRight;
    private GameObject _buttonScrollLeft;

    /// <summary>
    /// Queue of sets still to animate, each stored as (page, slot) in x and y and read back by
    /// casting to int.
    /// </summary>
    private List<Vector2> _setsThatWeCanComplete = new List<Vector2>();

    private bool _isInCompleteSequence;

    Text _ArtifactsSetsTexts;

    UIConsts.FORM_ID _initiator;

    ArtifactsFonScript ArtefactsFon;

    // Dictionary with silhouette sprites.
    public Dictionary<ItemType, Sprite> SilhouettesSprites { get; set; }
    // Dictionary with artefacts sprites.
    public Dictionary<ItemType, Sprite> ItemsSprites { get; set; }

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        if (e.Data.ContainsKey("initiator"))
            _initiator = (UIConsts.FORM_ID)(int)e.Data["initiator"];
        else
            _initiator = UIConsts.FORM_ID.NONE;

        // When nothing can be completed and "open" is false, the window stays closed and control
        // goes back to the initiator form if there is one. When "open" is true it falls through to
        // a normal open instead.
        bool ischeck = (bool)e.Data["ischeck"];

        bool mandatory = false;
        if (e.Data.ContainsKey("open"))
            mandatory = (bool)e.Data["open"];

        _isInCompleteSequence = false;
        if (ischeck)
        {
            _setsThatWeCanComplete.Clear();
            int firstCanCompletePage = -1;
            for (int i=0; i < _sets.Count; ++i)
            {
                for (int j=0; j < _sets[i].Count; ++j)
                {
                    if (_sets[i][j].IsCanCompleteArtifactSet())
                    {
                        _setsThatWeCanComplete.Add(new Vector2(i, j));
                        if (firstCanCompletePage < 0)
                            firstCanCompletePage = i;
                    }
                }
            }
            if (_setsThatWeCanComplete.Count <= 0)
            {
                if (mandatory == false)
                {
                    if (_initiator != UIConsts.FORM_ID.NONE)
                    {
                        EventData data = new EventData("OnOpenFormNeededEvent");
                        data.Data["form"] = _initiator;
                        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
                    }
                    return false;
                }
            }
            else
            {
                gameObject.SetActive(true);
                ResetItems();
                // ResetItems moves to page 0, so this jumps straight to the page of the first
                // completable set before the animated sequence starts.
                SetPageForce(firstCanCompletePage);
                StartCoroutine(CompleteSequenceCoroutine());

                // The counter includes the sets about to be completed. For example, 3 saved plus 2
                // queued shows 5.
                UpdateProgress(_setsThatWeCanComplete.Count);

                return true;
            }
        }

        ResetItems();
        int page = 0;
        if (e.Data.ContainsKey("set"))
        {
            // Opens on the page that holds the set named by the popup, or on page 0 if no set
            // matches.
            page = GetPageBySet((string)e.Data["set"]);
        }
        SetPageForce(page);
        return true;
    }

    /// <summary>
    /// Takes the head of the queue and switches pages with animation only if needed. It then plays
    /// the set's completion and, after 3 seconds, restarts itself for the next entry. The busy flag
    /// is cleared only once the queue is empty.
    /// </summary>
    private System.Collections.IEnumerator CompleteSequenceCoroutine()
    {
        _isInCompleteSequence = true;
        int pageNumber = (int)_setsThatWeCanComplete[0].x;
        int iSet = (int)_setsThatWeCanComplete[0].y;

        yield return new WaitForSeconds(0.3f);

        ArtefactSet aSet = _sets[pageNumber][iSet];
        _setsThatWeCanComplete.RemoveAt(0);

        if (pageNumber != _currentPage)
        {
            ChangePage(pageNumber);
            UpdateArrowButtons();
            yield return new WaitForSeconds(0.3f);
        }

        aSet.CompleteAnimation();

        StartCoroutine(CompleteTextCoroutine());

        yield return new WaitForSeconds(3);

        if (_setsThatWeCanComplete.Count != 0)
        {
            StartCoroutine(CompleteSequenceCoroutine());
        }
        else
        {
            _isInCompleteSequence = false;
        }
    }

    /// <summary>
    /// Resets the banner to zero scale at y -100 and brings it to the front with SetAsLastSibling.
    /// Cancelling its tweens first stops a previous run from fighting the new one. It rises to y
    /// 150 over 3 s, grows in 0.5 s and shrinks again after 2 s.
    /// </summary>
    private System.Collections.IEnumerator CompleteTextCoroutine()
    {
        MusicManager.playSound("artifact_set_completed");

        GameObject CompleteText = transform.Find("ArtefactCompleteText").gameObject;

        CompleteText.transform.localScale = new Vector3(0, 0, 1);
        CompleteText.transform.localPosition = new Vector3(0, -100, -0.5f);
        CompleteText.transform.SetAsLastSibling();


        LeanTween.cancel(CompleteText);

        LeanTween.moveLocalY(CompleteText, 150, 3f);
        LeanTween.scale(CompleteText, new Vector3(1, 1, 1), 0.5f);

        yield return new WaitForSeconds(2f);

        LeanTween.scale(CompleteText, new Vector3(0, 0, 1), 0.5f);
    }

    private void Start()
    {
        _buttonScrollRight = transform.Find("ButtonScrollRight").gameObject;
        _buttonScrollLeft = transform.Find("ButtonScrollLeft").gameObject;

        ArtefactsFon = transform.Find("ArtefactsFon").GetComponent<ArtifactsFonScript>();
        _ArtifactsSetsTexts = ArtefactsFon.SetText.GetComponent<Text>();
        
        transform.Find("ArtefactCompleteText").localScale = new Vector3(0, 0, 1);

        SilhouettesSprites = new Dictionary<GameData.ItemType, Sprite>();
        ItemsSprites = new Dictionary<GameData.ItemType, Sprite>();

        // Loads a silhouette ("Slot_" + enum name) and a full sprite for every item type from
        // HouseWinderfall up to, but not including, MAX_ITEM. This must happen before CreatePages,
        // which passes both dictionaries into each set.
        for (GameData.ItemType i = GameData.ItemType.HouseWinderfall; i < GameData.ItemType.MAX_ITEM; i++)
        {
            SilhouettesSprites[i] = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", "Slot_" + i.ToString() + ".png");
            ItemsSprites[i] = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", i.ToString() + ".png");
        }

        CreatePages();
        ArtefactsFon.MoveText();

        // The window starts hidden and is activated later by OpenForm.
        gameObject.SetActive(false);
    }

    public void ResetItems()
    {
        _currentPage = 0;
        RefillSlots();

        UpdateProgress();
    }

    private void CreatePages()
    {
        _sets = new List<List<ArtefactSet>>();
        for (int i = 0; i < PAGES_COUNT; ++i)
        {
            _sets.Add(new List<ArtefactSet>());
        }

        // id counts the entries in order. For example, id 4 gives page 4 / 3 = 1 and slot 4 % 3 =
        // 1.
        int id = -1;
        int page = -1;
        int inPage = -1;
        Object prefab = Resources.Load("Prefabs/UI/artefacts_window/ArtefactSet");
        foreach (var chunk in Singleton<GameManager>.Instance.GameData.XMLartifactSetsData)
        {
            id++;
            page = id / 3;
            inPage = id % 3;
            Transform t = (Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject).transform;
            t.parent = transform;
            t.SetAsLastSibling();

            ArtefactSet set = t.GetComponent<ArtefactSet>();
            set.InitSet(page, inPage, chunk.Value, SilhouettesSprites, ItemsSprites);
            _sets[page].Add(set);

            t.localScale = new Vector3(1, 1, 1);
        }

        for (int j=0; j < _sets.Count; ++j)
        {
            for (int n = 0; n < _sets[j].Count; ++n)
            {
                _sets[j][n].MoveTextName();
            }
        }
    }

    private void RefillSlots()
    {
        for (int j = 0; j < _sets.Count; ++j)
        {
            for (int n = 0; n < _sets[j].Count; ++n)
            {
                _sets[j][n].Refill();
            }
        }
    }

    /// <summary>
    /// Shows the sets on the target page and hides all the others with the immediate (Force) calls.
    /// It also updates the arrows.
    /// </summary>
    private void SetPageForce(int page)
    {
        _currentPage = page;
        for (int j = 0; j < _sets.Count; ++j)
        {
            if (j == page)
            {
                for (int n = 0; n < _sets[j].Count; ++n)
                {
                    _sets[j][n].ShowForce();
                }
            }
            else
            {
                for (int n = 0; n < _sets[j].Count; ++n)
                {
                    _sets[j][n].HideForce();
                }
            }
        }
        UpdateArrowButtons();
    }

    /// <summary>
    /// Animated counterpart of SetPageForce. It does not touch the arrows, so callers follow it
    /// with UpdateArrowButtons.
    /// </summary>
    private void ChangePage(int page)
    {
        _currentPage = page;
        for (int j = 0; j < _sets.Count; ++j)
        {
            if (j == page)
            {
                for (int n = 0; n < _sets[j].Count; ++n)
                {
                    _sets[j][n].Show();
                }
            }
            else
            {
                for (int n = 0; n < _sets[j].Count; ++n)
                {
                    _sets[j][n].Hide();
                }
            }
        }
    }

    /// <summary>
    /// Ignored while completions are animating. Otherwise it reopens the collected popup with
    /// "tryreopen" so queued finds are shown. The initiator is passed on so the chain can end back
    /// at it.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        if (_isInCompleteSequence)
        {
            return;
        }
        Hide();


        EventData data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.ARTIFACT_COLLECTED;
        data.Data["tryreopen"] = true;
        if (_initiator != UIConsts.FORM_ID.NONE)
            data.Data["initiator"] = _initiator;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    public void ButtonScrollLeftOnClick()
    {
        if (_isInCompleteSequence)
        {
            return;
        }
        ChangePage(_currentPage - 1);
        UpdateArrowButtons();
    }

    public void ButtonScrollRightOnClick()
    {
        if (_isInCompleteSequence)
        {
            return;
        }
        ChangePage(_currentPage + 1);
        UpdateArrowButtons();
    }

    /// <summary>
    /// The left arrow is hidden and disabled on page 0, and the right arrow on the last page. The
    /// scroll handlers rely on this to keep _currentPage within 0..PAGES_COUNT-1.
    /// </summary>
    private void UpdateArrowButtons()
    {
        if (_currentPage <= 0)
        {
            _buttonScrollLeft.SetActive(false);
            _buttonScrollLeft.GetComponent<UIButton>().Disable();
        }
        else
        {
            _buttonScrollLeft.SetActive(true);
            _buttonScrollLeft.GetComponent<UIButton>().Enable();
        }

        if (_currentPage >= (PAGES_COUNT - 1))
        {
            _buttonScrollRight.SetActive(false);
            _buttonScrollRight.GetComponent<UIButton>().Disable();
        }
        else
        {
            _buttonScrollRight.SetActive(true);
            _buttonScrollRight.GetComponent<UIButton>().Enable();
        }
    }

    public override void ReInit()
    {
        base.ReInit();

        for (int j = 0; j < _sets.Count; ++j)
        {
            for (int n = 0; n < _sets[j].Count; ++n)
            {
                _sets[j][n].ReInit();
            }
        }
        transform.Find("ArtefactsFon").Find("ArtefactRewardsText").GetComponent<Text>().text = Localer.GetText("Rewards");
        transform.Find("ArtefactCompleteText").GetComponent<Text>().text = Localer.GetText("ArtifactSetComplete");
    }

    /// <summary>
    /// Counts the sets marked true in the saved user progress. plus adds sets not yet counted
    /// there.
    /// </summary>
    public void UpdateProgress(int plus = 0)
    {
        int cnt = 0;
        foreach (var chunk in Singleton<GameManager>.Instance.Settings.User.ArtefactSetsProgress)
        {
            if (chunk.Value == true)
            {
                cnt += 1;
            }
        }

        cnt += plus;

        _ArtifactsSetsTexts.text = Localer.GetText("ArtifactSets") + " " + cnt.ToString() + " / 8";
    }
    
    private int GetPageBySet(string setId)
    {
        // Matches the set's GameObject name against setId and returns its page. It returns 0 when
        // nothing matches, including for an empty id.
        for (int j = 0; j < _sets.Count; ++j)
        {
            for (int n = 0; n < _sets[j].Count; ++n)
            {
                if (_sets[j][n].name == setId)
                {
                    return j;
                }
            }
        }
        return 0;
    }
}
