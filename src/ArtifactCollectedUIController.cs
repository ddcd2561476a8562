/*
 * Pops up a notice for a newly found artifact and queues further finds that arrive while it is
 * showing. Closing either swaps in the next queued artifact or hides the popup and opens the
 * artefacts window with "ischeck". That window's close button sends "tryreopen" back here, so the
 * remaining queue is shown before control returns to the initiator form. Closing by clicking is
 * allowed only after a short delay and not while the pointer is over the view button.
 */
using System.Collections.Generic;
using static GameData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArtifactCollectedUIController : BaseUIController
{
    private ArtifactCollectedInnerData _innerData;

    private bool _isShowing;
    private Button _viewButton;
    private bool _canClose;
    private bool _overButton;
    private EventTrigger _eventTrigger;
    /// <summary>
    /// Queue of artifacts found while the popup was already showing, shown first-in first-out.
    /// </summary>
    private List<ItemType> _artifactsCollected;

    UIConsts.FORM_ID _initiator;

    string _title;

    /// <summary>
    /// Set id returned by the inner panel for the shown artifact. It is sent to the artefacts
    /// window so the window opens on that set's page.
    /// </summary>
    private string _set = string.Empty;

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        _title = e.Data.ContainsKey("title") ? (string)e.Data["title"] : string.Empty;

        if (e.Data.ContainsKey("initiator"))
            _initiator = (UIConsts.FORM_ID)(int)e.Data["initiator"];
        else
            _initiator = UIConsts.FORM_ID.NONE;

        // Returning from the artefacts window: show the next queued artifact, with no title and a
        // shorter 0.5 s close delay. If the queue is empty, reopen the initiator form if there is
        // one and stay closed.
        if (e.Data.ContainsKey("tryreopen"))
        {
            if (_artifactsCollected.Count > 0)
            {
                _set = _innerData.Init(_artifactsCollected[0], string.Empty);
                _artifactsCollected.RemoveAt(0);

                _isShowing = true;
                _canClose = false;
                _overButton = false;
                _isOver = false;
                Invoke("NowCanClose", 0.5f);
                return true;
            }

            if (_initiator != UIConsts.FORM_ID.NONE)
            {
                EventData data = new EventData("OnOpenFormNeededEvent");
                data.Data["form"] = _initiator;
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
            }
            return false;
        }

        ItemType gotArtifact = (ItemType)e.Data["artifact"];

        if (gotArtifact == ItemType.None)
            return false;

        // Without "force", an artifact that is already queued, or that the player owns more than
        // one of, produces no popup.
        if (e.Data.ContainsKey("force") == false)
            if (_artifactsCollected.Contains(gotArtifact) || Singleton<GameManager>.Instance.Settings.User.GetArtifactsCount(gotArtifact) > 1)
                return false;

        // A find arriving while the popup is visible is only queued. It is shown later by TryClose
        // or by a "tryreopen" call.
        if (_isShowing)
        {
            _artifactsCollected.Add(gotArtifact);
            return false;
        }

        _isShowing = true;
        _canClose = false;
        _overButton = false;
        Invoke("NowCanClose", 1f);
        _isOver = false;
        _set = _innerData.Init(gotArtifact, _title);
        return true;
    }

    private void NowCanClose()
    {
        _canClose = true;
    }

    private void Start()
    {
        _artifactsCollected = new List<ItemType>();
        _isShowing = false;
        _isOver = false;
        _canClose = false;

        Transform t = transform.Find("ArtifactCollectedInnerData");
        _innerData = t.GetComponent<ArtifactCollectedInnerData>();
        _viewButton = t.Find("ButtonViewArtifacts").GetComponent<Button>();
        
        _eventTrigger = _viewButton.gameObject.AddComponent<EventTrigger>();
        if (_eventTrigger.triggers == null)
            _eventTrigger.triggers = new List<EventTrigger.Entry>();
        AddEventTrigger(OnEnterButton, EventTriggerType.PointerEnter);
        AddEventTrigger(OnExitButton, EventTriggerType.PointerExit);

        ReInit();
        gameObject.SetActive(false);
    }

    private void AddEventTrigger(UnityEngine.Events.UnityAction action, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        // The event data is discarded so a parameterless action can serve as the callback.
        trigger.AddListener(eventData => action());
        EventTrigger.Entry entry = new EventTrigger.Entry
        {
            callback = trigger,
            eventID = triggerType
        };
        _eventTrigger.triggers.Add(entry);
    }

    private void OnEnterButton()
    {
        _overButton = true;
    }

    private void OnExitButton()
    {
        _overButton = false;
    }

    /// <summary>
    /// Closes on mouse release anywhere once the delay has passed. The _overButton check stops a
    /// click on the view button from also closing the popup.
    /// </summary>
    private void Update()
    {
        if (_canClose && !_overButton && _isShowing && _isOver && Input.GetMouseButtonUp(0))
        {
            TryClose();
        }
    }

    /// <summary>
    /// Sends "open" true, so the artefacts window opens even when no set can be completed.
    /// Artifacts still in the queue stay there and are shown when that window closes with
    /// "tryreopen".
    /// </summary>
    public void ButtonViewArtifactsOnClick()
    {
        _isShowing = false;
        Hide();
        EventData ArtefactsWindowEventData = new EventData("OnOpenFormNeededEvent");
        ArtefactsWindowEventData.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
        ArtefactsWindowEventData.Data["ischeck"] = true;
        ArtefactsWindowEventData.Data["open"] = true;
        ArtefactsWindowEventData.Data["set"] = _set;
        ArtefactsWindowEventData.Data["initiator"] = _initiator;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ArtefactsWindowEventData);
    }

    public void ButtonCloseOnClick()
    {
        TryClose();
    }

    /// <summary>
    /// While the queue is not empty, the next artifact replaces the current one without hiding the
    /// popup, and the close delay is not restarted. Only with an empty queue does it hide and open
    /// the artefacts window without "open". That window then shows itself only if a set can be
    /// completed, and otherwise returns to the initiator.
    /// </summary>
    private void TryClose()
    {
        if (_artifactsCollected.Count > 0)
        {
            _set = _innerData.Init(_artifactsCollected[0], string.Empty);
            _artifactsCollected.RemoveAt(0);
            return;
        }

        Hide();

        EventData data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
        data.Data["ischeck"] = true;
        data.Data["set"] = _set;
        data.Data["initiator"] = _initiator;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
        _isShowing = false;
    }
}
