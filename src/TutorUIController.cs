/*
 * Shows tutorial hints one at a time and keeps a first-in, first-out queue of ids waiting their
 * turn. OpenForm either closes the current hint or passes an id to TryShowTutorial. That method
 * skips ids already shown, archives them when tutorials are off, queues them, or shows them at
 * once. Closing through the OK button pulls the next queued id; only when that yields nothing does
 * the form hide and run follow-ups for certain ids. _id holds the hint last shown, and the close
 * paths compare against it.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;

public class TutorUIController : BaseUIController
{
	/// <summary>
	/// Pending ids in arrival order; an id is never added twice.
	/// </summary>
	private List<string> Queue;
	/// <summary>
	/// Id of the hint last shown, which keeps its value after Hide.
	/// </summary>
	private string _id;

	private GameObject _greenButton;
	
	protected override void Awake()
	{
		base.Awake();
		_greenButton = transform.Find ("ButtonOk").gameObject;
		Queue = new List<string>();
		
		gameObject.SetActive(false);
	}
	
	public override bool OpenForm(EventData e)
 {
		// The payload always needs a string "id"; the mere presence of a "hide" key, whatever its
		// value, selects the close path.
		TryRescale();
		string id = (string)e.Data["id"];
		if(e.Data.ContainsKey("hide"))
		{
			// закрыть тьютор
		 
			// если нет id - значит закрыл по нажатию на дом в статистикоподобном окне
			// терять тьютор в очереди нельзя
			
			if (id == string.Empty || id == _id)
				ButtonOkOnClick();
			
			return false;
			
		} else
		{
			// Show requests must carry the bools "exclusive" and "toqueue", or the casts throw.
			bool exclusive = (bool)e.Data["exclusive"];
			if(exclusive)
			{
				// показать только если очередь пустая и нет уже тьютора
				if (Queue.Count > 0 || gameObject.activeSelf)
					return false;
			}
			
			bool toQueue = (bool)e.Data["toqueue"];

			// Direct requests pass forceChange true; advancing from the OK button passes false.
			return TryShowTutorial(id, toQueue, true);
		}
	
	}
	
	// Показать тьютор: очередь или сразу
	private bool TryShowTutorial(string id, bool toQueue, bool forceChange)
	{
		// можем показать тьютор из очереди, если не указан id
		if (id == string.Empty)
		{
			
			if (Queue.Count == 0)
			{
				
				return false;
			}
			
			// The front id is taken; if it was already shown, the method returns false without
			// trying the next one, so the caller hides the form.
			id = Queue[0];
			Queue.RemoveAt(0);
		}
		
		// если уже показывали - выходим
		if (GameManager.Instance.Settings.User.IsTutorialShowed(id))
		{
			return false;
		}

		// если выключены - ставим в архив
		if (!GameManager.Instance.Settings.User.Tutorials)
		{
			// The id is marked shown, so it is not offered again even if tutorials are turned back
			// on.
			GameManager.Instance.Settings.User.SetTutorialShowed(id);

			// Id "23" still triggers the slot machine arrow and enabling, at once rather than
			// after the 0.7 s used on close.
			if (id == "23")
			{
				MapScript script = Camera.main.transform.GetComponent<MapScript>();
				// и показываем стрейку на автомат
				script.ShowArrowAtSlotMachineBubble();
				script.EnableSlotMachine();
			}

			return false;
		}

		// если добавляется в очередь, ставим в очередь
		if (toQueue)
		{
			if (!Queue.Contains(id))
			{
				Queue.Add(id);
			}
			// Queuing returns false, so callers see that nothing was shown yet.
			return false;
		}
		
		// иначе - принудительно показываем
		ShowTutorial(id, forceChange);
		return true;
	}
	
	private void ShowTutorial(string id, bool force)
	{
		_id = id;
		Tutor s = transform.Find("Tutor").GetComponent<Tutor>();
		// The id is marked shown before display, so a hint that gets interrupted is not repeated.
		GameManager.Instance.Settings.User.SetTutorialShowed(id);
		s.ShowData(id, force);
		
		// Ids 8, 9 and 35 appear without the OK button, so they close only through a hide request.
		if(id == "8" || id == "9" || id == "35")
		{
			_greenButton.SetActive(false);
		}
		else
		{
			_greenButton.SetActive(true);
		}
		
		if (id == "35") {
			// OnTutor35Event fires 1.5 s later through Invoke, which finds the method by its name
			// string.
			Invoke ("CallAddGoldForTutor_35", 1.50f);
		}
	}

	private void CallAddGoldForTutor_35()
	{
		EventData evt = new EventData("OnTutor35Event");
		GameManager.Instance.EventManager.CallOnTutor35Event(evt);
	}
	
	void Start()
	{
		// достаем элементы формы
		ReInit();
	}
	
	public void ButtonOkOnClick()
	{
		// сначала пытаемся показать следующий по очереди тьютор, если не выходит, скрываем форму
		if (!TryShowTutorial(string.Empty, false, false))
		{
			// The follow-ups key on _id, the hint just closed, because a failed TryShowTutorial
			// leaves _id unchanged.
			Hide();
			
			if (_id == "23")
			{
				InvokeArrowAtSlotMachine(0.7f);
			}
			else
				if (_id == "24")
				{
					// если тьютор 24 - то следующий - тьютор 25, открыть слот-машину
					EventData evt = new EventData("OnOpenFormNeededEvent");
					evt.Data["form"] = UIConsts.FORM_ID.SLOT_MACHINE;
					evt.Data["arrow"] = true;
					GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(evt);
				}
				else
					if (_id == "25")
					{
						// если тьютор 25 - то следующий - тьютор 26, открыть окно артефактов
						EventData evt = new EventData("OnOpenFormNeededEvent");
						evt.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
						evt.Data["ischeck"] = false;
						GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(evt);
					}
					else
						if (_id == "29")
						{
							// если тьютор 29 - то следующий ShowArrowAtInventory
							MapScript s = Camera.main.transform.GetComponent<MapScript>();
							// MapScript methods are invoked by name 0.7 s after closing.
							s.Invoke("ShowArrowAtInventory", 0.7f);
						}
						else
							if (_id == "16")
							{
								// если тьютор 16 - то следующий ShowArrow
								MapScript s = Camera.main.transform.GetComponent<MapScript>();
								s.Invoke("ShowArrowAtRight", 0.7f);
							}
		}
	}

	private void InvokeArrowAtSlotMachine(float delay)
	{
		MapScript script = Camera.main.transform.GetComponent<MapScript>();
		// и показываем стрейку на автомат
		script.Invoke("ShowArrowAtSlotMachineBubble", delay);
		script.Invoke("EnableSlotMachine", delay);
	}

	public override void Hide()
	{
		EventData evt = new EventData("OnHideWindowEvent");
		// The hide is announced with this form's FormID before the slide starts.
		evt.Data["form"] = FormID;
		GameManager.Instance.EventManager.CallOnHideWindowEvent(evt);
		
		MusicManager.playSound("menu_slide_in");
		
		// The form slides from y 0 to 768 over 0.35 s with no delay and is then deactivated; for
		// id "19" a map value is also sent when the slide ends.
		LeanTween.value(gameObject, UIConsts.STOP_POSITION, UIConsts.START_POSITION, UIConsts.HIDE_TWEEN_TIME).setEase(UIConsts.HIDE_EASE).setDelay(UIConsts.HIDE_DELAY_TIME).setOnUpdate(
			(Vector3 val) => 
			{
				gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
			}
		).setOnComplete(
			()=> 
			{
				if (_id == "19") {
					Camera.main.transform.GetComponent<MapScript>().SetMapValue(MapValueType.MVT_TutorClosed, 0, 0f, string.Empty, new Vector3(0f, 0f, 0f));
				}

				gameObject.SetActive(false);
			}
			);
		
	}
	
	public override void ReInit()
	{
		base.ReInit();
	}

}
