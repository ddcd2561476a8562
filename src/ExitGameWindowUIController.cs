/*
 * Confirms leaving the game. Yes allows quitting, raises a level-save request, and calls
 * GameManager.TryApplicationQuit 0.1 seconds later; No and Close only hide the window. ReInit
 * fills the button labels and the message from Localer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер окна выхода из игры.
/// </summary>
public class ExitGameWindowUIController : BaseUIController 
{
	/// <summary>
	/// Процесс при открытии формы.
	/// </summary>
	public override bool OpenForm(EventData e)
	{
		return true;
	}

	private void Start()
	{
		ReInit();
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Обработчик кнопки закрытия окна выхода из игры.
	/// </summary>
	public void ButtonCloseOnClick()
	{
		Hide();
	}

	/// <summary>
	/// Обработчик кнопки нажатия выйти.
	/// </summary>
	public void ButtonYesOnClick()
    {
		// Set first, ahead of the save request and the delayed quit.
		Singleton<GameManager>.Instance.allowQuit = true;

		// When a reminder is due, this window is hidden first; in both cases the save request and
		// the quit still follow.
		if (Singleton<GameManager>.Instance.isNeedReminder) // если нужно показать напоминалку, скрываем данное окно.
        {
			Hide();
		}

        EventData needSaveLevelEvent = new EventData("OnNeedSaveLevelEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnNeedSaveLevelEvent(needSaveLevelEvent);
        
        // Invoke finds Quit by its name string, so renaming Quit breaks this call. The delay puts
        // a short gap between the save request and the quit.
        Invoke("Quit", 0.1f);
	}

    void Quit()
    {
        Singleton<GameManager>.Instance.TryApplicationQuit();
    }

	public void ButtonNoOnClick()
	{
		Hide();		
	}


	public override void ReInit()
	{
		base.ReInit();
		
		// Labels are refreshed from Localer every time ReInit runs.
		GameObject goButtonYes = HelperFunctions.GetChildGameObject(gameObject, "ButtonYes");
		goButtonYes.GetComponent<UIButton>().Label = Localer.GetText("yes");

		GameObject goButtonNo = HelperFunctions.GetChildGameObject(gameObject, "ButtonNo");
		goButtonNo.GetComponent<UIButton>().Label = Localer.GetText("no");

		GameObject fon = HelperFunctions.GetChildGameObject(gameObject, "ExitWindowFon");
		GameObject text = HelperFunctions.GetChildGameObject(fon, "Text");
		Text textMenu = text.GetComponent<Text>();
		textMenu.text = Localer.GetText("exit_game");
	}


}
