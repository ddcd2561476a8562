/*
 * Slot machine form that, when asked, only points a tutorial arrow at a button. Otherwise it first
 * moves pending daily-reward slot tokens into the user's token count, then appears. Closing is
 * blocked while the child SlotMachine controller reports play.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineUIController : BaseUIController
{
	private Transform _slotMachine;

	private ArrowScript _arrowAtButton;

	private void Start()
	{	
		_slotMachine = transform.Find("SlotMachineObj");
		ReInit();
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	public override Boolean OpenForm(EventData e)
	{
		// An arrow request shows the arrow and returns false without activating the form.
		if(((Boolean)e.Data["arrow"]))
		{
			ShowArrowAtButton();
			return false;
		}
		
		// Pending tokens are added, reported to analytics, then zeroed, so each batch is granted
		// once.
		if(Singleton<GameManager>.Instance.Settings.User.availableDRSlotToken>0)
		{
			Singleton<GameManager>.Instance.Settings.User.SlotTokens += Singleton<GameManager>.Instance.Settings.User.availableDRSlotToken;
			MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Token.ToString(), Singleton<GameManager>.Instance.Settings.User.availableDRSlotToken, "DailyRewards", GameData.ShopItemType.SlotToken.ToString());
			Singleton<GameManager>.Instance.Settings.User.availableDRSlotToken = 0;
		}

		gameObject.SetActive(true);
		return true;
	}

	public void ButtonCloseOnClick()
	{
		if (!_slotMachine.Find("SlotMachine").GetComponent<SlotMachineController>().isPlay)
		{
			Hide();
		}
	}

	private void ShowArrowAtButton()
	{
		if(_arrowAtButton == null)
		{
			_arrowAtButton = Tutor.CreateArrow(true, transform);
			_arrowAtButton.transform.localPosition = new Vector3(260.0f, -100.0f, 0.0f);
		}
		// Deactivating then activating restarts the arrow object even if it was already shown.
		_arrowAtButton.gameObject.SetActive(false);
		_arrowAtButton.gameObject.SetActive(true);
		_arrowAtButton.ShowArrow();
	}
	
	public void HideArrowAtButton()
	{
		if(_arrowAtButton!=null)
		{
			_arrowAtButton.HideArrow();
		}
	}

	public override void ReInit()
	{
		base.ReInit();
	}
}
