/*
 * The window shown when a quest is completed without an after-quest dialogue: OpenForm reads
 * "quest" and fills the card (AfterQuestWindowInnerData, quest type) with the quest's reward.
 * ButtonOk (or close) hides it and asks for the reward (OnQuestRewardNeededEvent), which the map's
 * quests grant.
 */
using UnityEngine;

public class AfterQuestWindowUIController : BaseUIController
{
	private string _quest = string.Empty;
	private AfterQuestWindowInnerData _innerData;
	private bool _rewarded = true;

	protected override void Awake()
	{
		base.Awake();
		ClickOutside = false;
		FindControls();
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	private void FindControls()
	{
		if (_innerData == null)
		{
			_innerData = transform.Find("AfterQuestWindowInnerData").GetComponent<AfterQuestWindowInnerData>();
		}
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		FindControls();
		_quest = (string)e.Data["quest"];
		_rewarded = false;
		_innerData.SetQuestType();
		_innerData.Init(_quest);
		ReInit();
		MusicManager.playSound("quest_completed");
		return true;
	}

	public override void ReInit()
	{
		base.ReInit();
		HelperFunctions.GetChildGameObject(gameObject, "ButtonOk").GetComponent<UIButton>().Label = Localer.GetText("ok");
	}

	public void ButtonOkOnClick()
	{
		Hide();
		if (_rewarded)
		{
			return;
		}
		_rewarded = true;
		EventData e = new EventData("OnQuestRewardNeededEvent");
		e.Data["quest"] = _quest;
		Singleton<GameManager>.Instance.EventManager.CallOnQuestRewardNeededEvent(e);
	}

	public void ButtonCloseOnClick()
	{
		ButtonOkOnClick();
	}
}
