/*
 * Shows the details of one quest with a Complete button that is enabled only when the settings
 * report that the quest can be completed. Pressing the button removes the quest from the user's
 * current list, hides the window and raises OnQuestCompletedEvent with the quest id. Otherwise, a
 * click outside the window closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestWindowUIController : BaseUIController
{
    bool _isShowing;

    QuestWindowInnerData _innerData;
    Button _conpleteButton;

    string _quest = string.Empty;

    public override bool OpenForm(EventData e)
    {
        // Opening is refused while a show or hide is in progress, so _quest stays matched to what
        // is displayed.
        if (_isShowing || _isHiding)
        {
            return false;
        }

        _quest = (string)e.Data["quest"];

        _innerData.Init(_quest, false);

        _isOver = false;
        _isShowing = true;

        if (GameManager.Instance.Settings.IsCanCompleteQuest(_quest))
        {
            _conpleteButton.gameObject.SetActive(true);
            _conpleteButton.transform.GetComponent<UIButton>().Enable();
            _conpleteButton.transform.GetComponent<CanvasRenderer>().SetAlpha(1);
            _conpleteButton.enabled = true;
        }
        else
        {
            // The button is activated in both branches, which undoes HideCompleteButton; when the
            // quest cannot be completed, the button stays visible at half alpha but is not
            // clickable.
            _conpleteButton.gameObject.SetActive(true);
            _conpleteButton.transform.GetComponent<UIButton>().Disable();
            _conpleteButton.transform.GetComponent<CanvasRenderer>().SetAlpha(.5f);
            _conpleteButton.enabled = false;
        }

        return true;
    }

    protected override void Awake()
    {
        base.Awake();
        _conpleteButton = transform.Find("QuestWindowButton").GetComponent<Button>();
        _conpleteButton.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("Complete");
    }

    void Start()
    {
        _isShowing = false;
        _isOver = false;

        var innerDataGO = transform.Find("QuestWindowInnerData");
        _innerData = innerDataGO.GetComponent<QuestWindowInnerData>();
        _innerData.HideNewQuestText();

        ReInit();
        gameObject.SetActive(false);
    }

    #region UI events
    public void OnclicksCatcherMouseDown()
    {
        // While ForgedInTheFire is completable, outside clicks do not close the window, which
        // leaves the Complete button as the way out.
        if (_conpleteButton.enabled && _quest == "ForgedInTheFire")
            return;

        if (!_isHiding && _isShowing)
        {
            _isShowing = false;
            Hide();
        }
    }

	public void QuestWindowButtonOnClick()
	{
		EventData eventData = new EventData ("OnQuestCompletedEvent");

		// Removes only the first matching entry; if the quest is not in the list, nothing is
		// removed and the event is still raised.
		for (int i = 0; i < GameManager.Instance.Settings.User.CurrentQuests.Count; i++)
		{
			if (GameManager.Instance.Settings.User.CurrentQuests [i] == _quest)
			{
				GameManager.Instance.Settings.User.CurrentQuests.RemoveAt (i);
				break;
			}
		}

		Hide ();

		eventData.Data ["quest"] = _quest;
		GameManager.Instance.EventManager.CallOnQuestCompletedEvent (eventData);

        _isShowing = false;

        MusicManager.playSound("quest_completed");
	}

    public void HideCompleteButton()
    {
        _conpleteButton.gameObject.SetActive(false);
    }
	#endregion

    public override void ReInit()
    {
        base.ReInit();
        _innerData.ReInit();
        _conpleteButton.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("Complete");
    }
}
