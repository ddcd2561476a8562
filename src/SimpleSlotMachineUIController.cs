/*
 * Slot machine form that opens by activating itself and will not close while the child
 * SimpleSlotMachine controller reports it is playing.
 */
using System;
using UnityEngine;

public class SimpleSlotMachineUIController : BaseUIController
{
	private Transform _slotMachine;

	private void Start()
	{	
		_slotMachine = transform.Find("SimpleSlotMachineObj");
		ReInit();
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	public override Boolean OpenForm(EventData e)
	{
		gameObject.SetActive(true);
		return true;
	}

	public void ButtonCloseOnClick()
	{
		if (!_slotMachine.Find("SimpleSlotMachine").GetComponent<SimpleSlotMachineController>().isPlay)
		{
			Hide();
		}
	}

	public override void ReInit()
	{
		base.ReInit();
	}
}
