/*
 * Drives one leaderboard row: it shows an entry's name, place, points and avatar, highlights the
 * player's own row and, when Facebook is logged in, toggles the invite and send-life buttons. The
 * list calls InitItem for a full repaint and InitItemDynamic to update place and points by
 * UniqueId during reorders, while score events reach SetPointsTextForce. While enabled, the row
 * also refreshes its envelope button when the lives count changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayListItem : MonoBehaviour
{

    private LeaderboardData _data;
    private string _facebookId;
    public int UniqueId { get; set; }
    /// <summary>
    /// Each assignment also starts loading that account's picture into Avatar.
    /// </summary>
    public string FacebookId
    {
        get
        {
            return _facebookId;
        }

        set
        {
            _facebookId = value;
            AvatarLoader.Instance.LoadAvatar(Avatar, value, false);
        }
    }


    public Image Avatar;
    public Image Highlight;
    public Sprite DarkHighlight;
    public Text NameText;
    public Text PlaceText;
    public Text PointsText;
    public GameObject EnvelopeButton;
    public GameObject InviteButton;
    /// <summary>
    /// True for the player's own row; set by InitItem and read by highlighting and score updates.
    /// </summary>
    private bool _isUser = false;

    /// <summary>
    /// Place of the shown entry; LeaderBoardList sorts rows by it before animating.
    /// </summary>
    private int _place;
    private CanvasGroup _canvasGroup;


    public List<Sprite> Avatars;
    private string _currentDisplayedID;

    private void Awake()
    {
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
    }
    /// <summary>
    /// Subscribed only while enabled, so hidden rows ignore lives changes.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnLivesCountChangedEvent += OnLivesCountChanged;
    }
   void OnDisable()
    {
         EventManager.OnLivesCountChangedEvent -= OnLivesCountChanged;
    }
    void OnLivesCountChanged(EventData eData)
    {
        if (EnvelopeButton != null)
            RefreshEnvelopeButton();
    }

    public bool IsUser()
    {
        return _isUser;
    }

    /// <summary>
    /// Uses the Facebook picture when the entry has an id and the user is logged in; otherwise
    /// AvatarId indexes Avatars and must lie within its range.
    /// </summary>
    public virtual void InitItem(LeaderboardData data, int place)
    {
		_data = data;

        UniqueId = _data.UniqueId;
		if (!string.IsNullOrEmpty(_data.FacebookId) && GameManager.Instance.Facebook.IsLoggedIn()) { 
			FacebookId = _data.FacebookId;
		} else {
            Avatar.sprite = Avatars[_data.AvatarId];
		}
        NameText.text = _data.Name;

        _place = _data.Place;
        PlaceText.text = _data.Place.ToString();

        PointsText.text = _data.Points.ToString();

        _isUser = _data.IsPlayer;

        RefreshEnvelopeButton();
    }
    /// <summary>
    /// Acts only while logged in; logged out, the buttons keep their state and UpdateEnvelope hides
    /// the envelope. Points of -1 mark an uninvited friend, who gets the Invite text and button;
    /// the player's own row never shows the envelope.
    /// </summary>
    void RefreshEnvelopeButton()
    {
        if (GameManager.Instance.Facebook.IsLoggedIn())
        {
            if (string.IsNullOrEmpty(_data.FacebookId))
            {
                EnvelopeButton.SetActive(false);
                InviteButton.SetActive(false);
            }
            else
            {
                if (_data.Points == -1)
                {
                    EnvelopeButton.SetActive(false);
                    PointsText.text = Localer.GetText("Invite");
                    InviteButton.SetActive(true);
                }
                else
                {
                    InviteButton.SetActive(false);
                    if (_data.Name != GameManager.Instance.Settings.User.Name)
                    {
                        EnvelopeButton.SetActive(GameManager.Instance.Player.IsReceiverHaveFreeLife(FacebookId));
                    }
                    else
                    {
                        EnvelopeButton.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// False dims the row to 40% opacity and blocks its input.
    /// </summary>
    public void SetVisible(bool state)
    {
        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = state ? 1f : 0.4f;
            _canvasGroup.interactable = state;
        }
        else
        {
            Debug.Log("CanvasGroup not found. GameObject=" + gameObject.name);
        }
    }

    public int GetPlace()
    {
        return _place;
    }

    /// <summary>
    /// Finds this row's entry by UniqueId; without a match nothing changes. The player's points
    /// text is left alone, since SetPointsTextForce drives it.
    /// </summary>
    public virtual void InitItemDynamic(List<LeaderboardData> datas)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            if (UniqueId == datas[i].UniqueId)
            {
                _place = datas[i].Place;
                PlaceText.text = datas[i].Place.ToString();
                if (!_isUser)
                {
                    if (datas[i].Points == -1)
                    {
                        PointsText.text = Localer.GetText("Invite");
                    }
                    else
                    {
                        PointsText.text = datas[i].Points.ToString();
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Only raises the player's shown points, never lowers them; int.Parse throws if the current
    /// text isn't a plain integer.
    /// </summary>
    public void SetPointsTextForce(int points)
    {
        if (_isUser)
        {
            var oldpoints = int.Parse(PointsText.text);
            if (oldpoints < points) {
                if (PointsText != null) PointsText.text = points.ToString();
            }
        }
    }

    public virtual void DisableItem(int place)
    {
        NameText.text = string.Empty;
        PlaceText.text = place.ToString();
        PointsText.text = string.Empty;

        Highlight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Repainting turns the texts white and swaps in the dark highlight sprite on every row, the
    /// player's or not.
    /// </summary>
    public void UpdateHighlight(int heartsCount, bool needRepaint = false)
    {
        if (_isUser)
        {
            Highlight.gameObject.SetActive(true);
            if (needRepaint)
            {
                PaintWhite();
            }
        }
        else
        {
            Highlight.gameObject.SetActive(false);
            if (needRepaint)
            {
                PaintWhite();
            }
        }

        UpdateEnvelope(heartsCount);
    }

    /// <summary>
    /// From the leaderboard window, the row's grandparent is told to Hide first; RequireReceiver
    /// logs an error if nothing there handles it. The friend picker then opens with this row's name
    /// preselected.
    /// </summary>
    public void InviteButtonOnClick(){
    	if (GameFlow.CurrentActiveWindowId == UIConsts.FORM_ID.LEADERBOARD) {
			transform.parent.parent.SendMessage("Hide", null, SendMessageOptions.RequireReceiver);
		}
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.SELECTFRIENDS_WINDOW;
		eData.Data["WindowMode"] = SelectFriendsUIController.WindowMode.SendInvite;
		eData.Data["PreselectedUser"] = NameText.text;

		GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
    }

    public void EnvelopeButtonOnClick() {
    	if (GameFlow.CurrentActiveWindowId == UIConsts.FORM_ID.LEADERBOARD) {
			transform.parent.parent.SendMessage("Hide", null, SendMessageOptions.RequireReceiver);
		}
        // Sends a life when the friend can still receive one, otherwise shows an information
        // dialog.
        if (GameManager.Instance.Player.IsReceiverHaveFreeLife(FacebookId))
        {
			GameManager.Instance.Facebook.SendLife(FacebookId);
        }else{
			EventData eData = new EventData("OnOpenFormNeededEvent");
			eData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			eData.Data["type"] = "information_dialog";
			eData.Data["parameter"] = Localer.GetText("FB_AlreadyRecevedFreeLife1");

			GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
        }
    }

    public void UpdateEnvelope(int heartsCount)
    {
        if (!GameManager.Instance.Facebook.IsLoggedIn())
        {
            EnvelopeButton.SetActive(false);
        }
    }

    private void PaintBlack()
    {
        NameText.color = Color.black;
        PlaceText.color = Color.black;
        PointsText.color = Color.black;
    }

    private void PaintWhite()
    {
        NameText.color = Color.white;
        PlaceText.color = Color.white;
        PointsText.color = Color.white;
        Highlight.sprite = DarkHighlight;
    }
}
