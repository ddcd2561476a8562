/*
 * Builds and runs a friend picker window. Refill reads the Facebook friends list held by
 * GameManager, filters it by invite status, search text and a row cap, and creates one
 * FriendElementController row per friend in the scroll view's grid. Row checkbox changes come back
 * through OnItemStateChanged, which enforces m_MaxSelectionCount and keeps the Select All toggle
 * in step. ButtonSendOnClick collects the checked names and passes them to the Facebook call that
 * matches m_WindowMode, then hides the window through m_Parent. When sending lives it may first
 * open a confirmation dialog and wait in a coroutine until OnDialogClosed is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectFriendsScript : MonoBehaviour
{
    public GameObject m_friendElementPrefab;
    /// <summary>
    /// Picks the title and button text in show, which friends Refill lists and which Facebook call
    /// ButtonSendOnClick makes.
    /// </summary>
    public SelectFriendsUIController.WindowMode m_WindowMode;
    /// <summary>
    /// When true, Refill lists friends whatever their isInvited flag is.
    /// </summary>
    public bool m_ShowAllFriends;
    public SelectFriendsUIController m_Parent;

    public string NoFriendsMessage;
    /// <summary>
    /// Initial state given to the Select All toggle each time show runs.
    /// </summary>
    public bool m_DefaultSelection = false;
    /// <summary>
    /// Reset to None in Awake, replacing any inspector value; passed to SendArtifact when sending.
    /// </summary>
    public GameData.ItemType m_ArtifactType;
    /// <summary>
    /// -1 means no limit; 1 makes the list single selection, where one row is always kept checked;
    /// any other positive value caps how many rows can be checked at once.
    /// </summary>
    public int m_MaxSelectionCount = -1;
    /// <summary>
    /// Caps the rows Refill creates, and the preselected friend counts toward it.
    /// </summary>
    public int m_MaxItemsInList = 20;
    /// <summary>
    /// Friend name matched exactly against FriendsList names; that friend is listed first and
    /// checked.
    /// </summary>
    public string PreselectedUser;
    
    public GameObject m_RaycastBlocker;

    private Image _myUIElementsBlocker;

    private ScrollRect _scrollView;
    private List<FacebookFriend> _names_lst;
    private List<FriendElementController> _friendElements;
    private Transform _gridLayout;
    private InputField _inputField;
    private Toggle _toggleSelectAll;
    private Text _title;
    private Text _buttonSendLabel;

    /// <summary>
    /// True while SendLifeWithConfirmation waits for the dialog; close and send clicks are ignored
    /// meanwhile.
    /// </summary>
    private bool _inCoroutineMode = false;
    private Coroutine _coroutineSendLife;
    private GameObject _noFriendsPanel;
    private Transform _STickets;

    /// <summary>
    /// Set in OnEnable and cleared at the end of each Refill. Only the first Refill after enabling
    /// shows the no-friends panel for an empty result; later empty results, such as a search with
    /// no match, just leave the list empty.
    /// </summary>
    private bool _firstRefill;

    private void Awake()
    {
        _names_lst = new List<FacebookFriend>();
        _friendElements = new List<FriendElementController>();
        m_ArtifactType = GameData.ItemType.None;

        // Children are looked up by name, so these names must exist in the window's hierarchy or
        // Awake throws on a null lookup.
        _scrollView = transform.FindChild("AllScrollView").GetComponent<ScrollRect>();
        _scrollView.verticalScrollbar.gameObject.AddComponent<FixScrollbarSize>();
        _gridLayout = _scrollView.content.transform;
        _inputField = transform.FindChild("InputField").GetComponent<InputField>();
        // Every edit of the search text triggers a full Refill.
        _inputField.onValueChanged.AddListener(InputWindowOnValueChanged);
        _toggleSelectAll = transform.FindChild("CheckBox_SelectAll").GetComponent<Toggle>();
        _title = transform.FindChild("Title").GetComponent<Text>();
        _buttonSendLabel = transform.FindChild("ButtonSend/Label").GetComponent<Text>();

        m_RaycastBlocker = transform.FindChild("RaycastBlocker").gameObject;
        _myUIElementsBlocker = transform.FindChild("MyUIElementBlocker").GetComponent<Image>();

        _noFriendsPanel = transform.FindChild("NoFriendsPanel").gameObject;
        _STickets = transform.Find("STickets");
    }

    private void OnEnable()
    {
        // Clears the input blocker that ButtonSendOnClick enables, so a reopened window accepts
        // clicks again.
        _myUIElementsBlocker.enabled = false;
        _firstRefill = true;
    }

    private void OnDestroy()
    {
        if (_coroutineSendLife != null)
        {
            StopCoroutine(_coroutineSendLife);
        }
    }

    public void ButtonCloseOnClick()
    {
        // The parent controller is looked up on the direct parent object when none was assigned.
        if(m_Parent == null)
        {
            m_Parent = gameObject.transform.parent.GetComponent<SelectFriendsUIController>();
        }

        if (!_inCoroutineMode)
        {
            m_Parent.Hide();
        }
    }

    public void UpdateTickets()
    {
        _STickets.FindChild("Text").GetComponent<Text>().text = Singleton<GameManager>.Instance.Settings.User.TradeTickets.ToString();
        // The ticket counter is shown only in SendArtifact mode.
        _STickets.gameObject.SetActive(m_WindowMode == SelectFriendsUIController.WindowMode.SendArtifact);
    }

    public void ButtonSendOnClick()
    {
        // SelectedItemsCount returns -1 for an empty list, so only a non-empty list with nothing
        // checked exits here; an empty list falls through and sends nothing because names stays
        // empty.
        if (_inCoroutineMode || SelectedItemsCount() == 0)
        {
            return;
        }

        List<string> names = new List<string>();

        for (int i = 0; i < _friendElements.Count; i++)
        {
            // Only active, checked rows are sent, and the row's displayed name is what gets passed
            // to the Facebook calls.
            if (_friendElements[i].gameObject.activeSelf && _friendElements[i].CheckBox.isOn)
            {
                names.Add(_friendElements[i].FriendName.text);
            }
        }

        if (names.Count > 0)
        {
            // Blocks further clicks on the window's own UI until it is hidden or enabled again.
            _myUIElementsBlocker.enabled = true;
            // When more rows are checked than m_MaxSelectionCount allows, nothing is sent and the
            // window stays open.
            if (m_MaxSelectionCount == -1 || m_MaxSelectionCount >= names.Count)
            {
                switch (m_WindowMode)
                {
                    case SelectFriendsUIController.WindowMode.AskLife:
                        Singleton<GameManager>.Instance.Facebook.AskLife(names);
                        break;
                    case SelectFriendsUIController.WindowMode.SendArtifact:
                        Singleton<GameManager>.Instance.Facebook.SendArtifact(names, m_ArtifactType);
                        break;
                    case SelectFriendsUIController.WindowMode.SendLife:
                        // Each name is converted to an ID and checked with IsReceiverHaveFreeLife;
                        // a name that fails sets the flag, a name that passes is kept. Example: A,
                        // B and C selected and B fails, so the dialog opens and afterwards
                        // SendLife gets A and C only. If every name passes, all are sent at once.
                        bool haveFreeLifeReceiver = false;
                        List<string> namesWithFreeLife = new List<string>();

                        for(int i = 0; i < names.Count; i++)
                        {
                            if (!Singleton<GameManager>.Instance.Player.IsReceiverHaveFreeLife(Singleton<GameManager>.Instance.Facebook.ConvertNameToID(names[i])))
                            {
                                haveFreeLifeReceiver = true;
                            }
                            else
                            {
                                namesWithFreeLife.Add(names[i]);
                            }
                        }

                        if(haveFreeLifeReceiver)
                        {
                            // StartCoroutine runs the coroutine up to its first yield, so
                            // _inCoroutineMode is already true at the check below and the
                            // coroutine hides the window itself later.
                            _coroutineSendLife = StartCoroutine(SendLifeWithConfirmation(namesWithFreeLife));
                        }
                        else
                        {
                            Singleton<GameManager>.Instance.Facebook.SendLife(names);
                        }
                        break;
                    case SelectFriendsUIController.WindowMode.SendInvite:
                        Singleton<GameManager>.Instance.Facebook.SendInvite(names);
                        break;
                    default:
                        Debug.Log("Unknown window mode.");
                        break;
                }
                if (!_inCoroutineMode)
                {
                    m_Parent.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Opens the information dialog through the event manager with this transform as callback,
    /// polls each frame until OnDialogClosed clears _inCoroutineMode, then hides the window and
    /// sends lives to the given receivers.
    /// </summary>
    private IEnumerator SendLifeWithConfirmation(List<string> receivers)
    {
        _inCoroutineMode = true;
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        eventData.Data["type"] = "information_dialog";
        eventData.Data["parameter"] = Localer.GetText("FB_AlreadyRecevedFreeLife");
        eventData.Data["callback"] = transform;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
        while (_inCoroutineMode)
        {
            yield return null;
        }

        m_Parent.Hide();
        Singleton<GameManager>.Instance.Facebook.SendLife(receivers);
    }

    public void OnDialogClosed()
    {
        // Ends the wait loop in SendLifeWithConfirmation.
        _inCoroutineMode = false;
    }

    private void InputWindowOnValueChanged(string value)
    {
        // Select All is cleared because the set of filtered rows is about to change.
        if (_toggleSelectAll.isOn)
        {
            _toggleSelectAll.isOn = false;
        }

        Refill();
    }

    /// <summary>
    /// Called with a row and its new checkbox state. Example with limit 2: checking a third row
    /// pushes the count to 3, so that row is unchecked again. With limit 1, checking a row unchecks
    /// every other row, and unchecking the only checked row checks it back.
    /// </summary>
    public void OnItemStateChanged(FriendElementController sender, bool state)
    {
        //live selection
        if (state)
        {
            //clear other selections
            if (m_MaxSelectionCount == 1)
            {
                for (int i = 0; i < _friendElements.Count; i++)
                {
                    if (_friendElements[i] != sender)
                    {
                        _friendElements[i].CheckBox.isOn = false;
                    }
                }
            }

            if (m_MaxSelectionCount != -1)
            {
                if (SelectedItemsCount() > m_MaxSelectionCount)
                {
                    sender.CheckBox.isOn = false;
                }
            }
        }
        else
        {
            if (m_MaxSelectionCount == 1 && SelectedItemsCount() == 0)
            {
                //need always one selected
                sender.CheckBox.isOn = true;
            }
        }

        // Keeps Select All on only while every row is checked; an empty list counts as -1 and
        // never matches.
        if (_toggleSelectAll.isOn && SelectedItemsCount() != _friendElements.Count)
        {
            _toggleSelectAll.isOn = false;
        }

        if (SelectedItemsCount() == _friendElements.Count)
        {
            _toggleSelectAll.isOn = true;
        }
    }

    public void Refill()
    {
        if (m_friendElementPrefab == null)
        {
            // The row prefab is loaded from Resources on first use when none was assigned.
            m_friendElementPrefab = Resources.Load<GameObject>("Prefabs/UI/select_friends_window/FriendElement");
        }

        for (int i = 0; i < _friendElements.Count; i++)
        {
            // Old rows are destroyed and both lists rebuilt from scratch on every call.
            DestroyObject(_friendElements[i].gameObject);
        }

        // True for every mode except SendInvite: invite mode lists friends not yet invited, the
        // other modes list invited ones, unless m_ShowAllFriends is set.
        bool friendInvted = (m_WindowMode == SelectFriendsUIController.WindowMode.SendInvite) == false;

        _names_lst = new List<FacebookFriend>();
        _friendElements = new List<FriendElementController>();

        // The preselected friend, if found, is added first so the row cap cannot drop it; the main
        // loop skips that name.
        if (!string.IsNullOrEmpty(PreselectedUser))
        {
            for (int i = 0; i < Singleton<GameManager>.Instance.Facebook.FriendsList.Count; i++)
            {
                if (Singleton<GameManager>.Instance.Facebook.FriendsList[i].name == PreselectedUser)
                {
                    _names_lst.Add(Singleton<GameManager>.Instance.Facebook.FriendsList[i]);
                    break;
                }
            }
        }

        for (int i = 0; i < Singleton<GameManager>.Instance.Facebook.FriendsList.Count; i++)
        {
            if (Singleton<GameManager>.Instance.Facebook.FriendsList[i].isInvited == friendInvted || m_ShowAllFriends)
            {
                if (_names_lst.Count < m_MaxItemsInList)
                {
                    // Case-insensitive substring match on the trimmed search text; text made only
                    // of spaces trims to empty and matches every name.
                    if (string.IsNullOrEmpty(_inputField.text) || Singleton<GameManager>.Instance.Facebook.FriendsList[i].name.ToUpper().Contains(_inputField.text.Trim().ToUpper()))
                    {
                        if (Singleton<GameManager>.Instance.Facebook.FriendsList[i].name != PreselectedUser)
                        {
                            _names_lst.Add(Singleton<GameManager>.Instance.Facebook.FriendsList[i]);
                        }
                    }
                }
            }
        }

        // A non-empty result, or any refill after the first, shows the list; only an empty first
        // refill switches to the no-friends panel.
        if ((_names_lst.Count > 0) || (!_firstRefill))
        {
            if (_noFriendsPanel.activeSelf)
            {
                // Restores the list controls hidden by an earlier empty refill; single selection
                // gets no Select All box.
                SetActiveControlls(true);
                if (m_MaxSelectionCount == 1)
                {
                    SetActiveSelectAllControll(false);
                }
            }

            // Fill new elements
            for (int i = 0; i < _names_lst.Count; i++)
            {
                GameObject element = Instantiate(m_friendElementPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                FriendElementController elementController = element.GetComponent<FriendElementController>();
                elementController.Parent = this;
                elementController.FriendName.text = _names_lst[i].name;
                elementController.CheckBox.isOn = PreselectedUser == _names_lst[i].name;
                element.transform.SetParent(_gridLayout, false);

                if (elementController.CheckBox.isOn)
                {
                    // Keeps the checked preselected row at the top of the grid, ahead of any other
                    // children such as old rows whose destruction takes effect only at the end of
                    // the frame.
                    element.transform.SetAsFirstSibling();
                }

                // The avatar is a new 50x50 Image child placed at a fixed offset in the row;
                // raycastTarget is off so clicks reach the row.
                var avatarObject = new GameObject();
                avatarObject.transform.SetParent(element.transform, false);
                var avatar = avatarObject.AddComponent<Image>();
                avatar.rectTransform.sizeDelta = new Vector2(50, 50);
                avatar.raycastTarget = false;

                Singleton<AvatarLoader>.Instance.LoadAvatar(avatar, _names_lst[i].id, false);

                avatarObject.transform.localPosition = new Vector3(-82, 1, 0);
                avatarObject.transform.localScale = Vector3.one;

                _friendElements.Add(elementController);

                _gridLayout.GetComponent<GridLayoutGroup>().CalculateLayoutInputVertical();
            }

            // Single selection needs one checked row, so the first row is checked when none is.
            if (m_MaxSelectionCount == 1 && SelectedItemsCount() == 0 && _friendElements.Count > 0)
            {
                _friendElements[0].CheckBox.isOn = true;
            }

            UpdateTickets();
        }
        else
        {
            var caption = _noFriendsPanel.transform.FindChild("CaptionText");
            if (caption != null)
            {
                // NoFriendsMessage, when set, replaces the localized default caption.
                if (string.IsNullOrEmpty(NoFriendsMessage))
                {
                    caption.GetComponent<Text>().text = Localer.GetText("FB_NoFacebookFriends");
                }
                else
                {
                    caption.GetComponent<Text>().text = NoFriendsMessage;
                }
                
            }
            SetActiveControlls(false);
        }

        _firstRefill = false;
    }

    private void SetActiveControlls(bool state)
    {
        _inputField.gameObject.SetActive(state);
        _scrollView.gameObject.SetActive(state);
        SetActiveSelectAllControll(state);
        // The send button is the parent of its label.
        _buttonSendLabel.transform.parent.gameObject.SetActive(state);
        _STickets.gameObject.SetActive(state);
        _noFriendsPanel.SetActive(!state);
    }

    private void SetActiveSelectAllControll(bool state)
    {
        transform.Find("CheckBox_SelectAll").gameObject.SetActive(state);
    }

    public void SelectAllOnClick()
    {
        // The click flips the toggle itself, and the new state decides whether rows are checked or
        // cleared.
        _toggleSelectAll.isOn = !_toggleSelectAll.isOn;

        if (!_toggleSelectAll.isOn)
        {
            DeselectAll();
        }
        else
        {
            if (m_MaxSelectionCount == -1)
            {
                for (int i = 0; i < _friendElements.Count; i++)
                {
                    _friendElements[i].CheckBox.isOn = true;
                }
            }
            else
            {
                // With a limit, only the first rows up to the limit are checked. Example: limit 3
                // and 5 rows, so rows 0 to 2 end up checked.
                DeselectAll();
                for (int i = 0; i < Mathf.Min(m_MaxSelectionCount, _friendElements.Count); i++)
                {
                    _friendElements[i].CheckBox.isOn = true;
                }
            }
            // OnItemStateChanged clears this toggle whenever fewer than all rows are checked, so
            // it is set again after a partial selection.
            _toggleSelectAll.isOn = true;
        }
    }

    public void show()
    {
        // Clears the search filter and sets the toggle, then picks the localized title and button
        // text for m_WindowMode.
        _inputField.text = string.Empty;
        _toggleSelectAll.isOn = m_DefaultSelection;

        switch (m_WindowMode)
        {
            case SelectFriendsUIController.WindowMode.AskLife:
                {
                    _title.text = Localer.GetText("askLiveTitle");
                    _buttonSendLabel.text = Localer.GetText("SendRequest"); 
                }
                break;
            case SelectFriendsUIController.WindowMode.SendArtifact:
                {
                    _title.text = Localer.GetText("giveGiftTitle");
                    _buttonSendLabel.text = Localer.GetText("SendArtifactButton"); 
                }
                break;
            case SelectFriendsUIController.WindowMode.SendInvite:
                {
                    _title.text = Localer.GetText("InviteTitle");
                    _buttonSendLabel.text = Localer.GetText("SendInvite"); 
                }
                break;
            case SelectFriendsUIController.WindowMode.SendLife:
                {
                    _title.text = Localer.GetText("SendLifeTitle");
                    _buttonSendLabel.text = Localer.GetText("SendLifeButton"); 
                }
                break;
            default:
                {
                    _title.text = "Title";
                    _buttonSendLabel.text = Localer.GetText("SendRequest"); 
                    Debug.Log("Unknown window mode");
                }
                break;
        }
    } 

    private int SelectedItemsCount()
    {
        // Starts at -1, not 0, when there are no rows; the comparisons with 0 and with the row
        // count elsewhere depend on this.
        int selected = _friendElements.Count > 0 ? 0 : -1;
        for (int i = 0; i < _friendElements.Count; i++)
        {
            if (_friendElements[i].CheckBox.isOn)
            {
                selected++;
            }
        }
        return selected;
    }

    private void DeselectAll()
    {
        for (int i = 0; i < _friendElements.Count; i++)
        {
            _friendElements[i].CheckBox.isOn = false;
        }
    }
}
