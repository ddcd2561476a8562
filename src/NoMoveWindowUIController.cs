/*
 * Drives the no-moves window. Opening it only rescales it, and Start localizes the caption and
 * hides the window unless Dynamic. Retry hides the window and fires the quick-restart event after
 * a delay, while exit records the level as won and leaves for the map.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class NoMoveWindowUIController : BaseUIController 
{
	public NoMoveWindowUIController ()
	{

	}


	public override bool OpenForm(EventData e)
	{	
		TryRescale();
		return true;
	}

	// Use this for initialization
	private void Start () 
	{			
		ReInit();
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}				
	}
	
	public void NoMoveRetryButtonOnClick()
	{
		Hide();
		// The restart event fires shortly before the hide tween would end; for example, a tween
		// time of 0.5 s gives a 0.3 s delay.
		Invoke("CallRestartEvent", UIConsts.HIDE_TWEEN_TIME - 0.2f);
	}

	public void NoMoveExitButtonOnClick()
	{
		Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
        Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = true;

		Singleton<GameManager>.Instance.Player.OnWinLevel(
			Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), 0, false, 0);
		// The scene change waits for the save callback, so a failed save logs an error and keeps
		// the player on this screen.
		Singleton<GameManager>.Instance.Settings.Save((success) => 
		    {
				if (success)
			        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
				else
					Debug.LogError("Success=false");
		    }, 
			true, false); // with immediately flag

	}	


	public void CallRestartEvent()
	{
		var eventData = new EventData("OnQuickRestartLevelPressed");		
		Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(eventData);
	}



	public override void ReInit()
	{
		base.ReInit();
		GameObject nomCaption = transform.Find("NoMoveCaptionText").gameObject;
		nomCaption.GetComponent<Text>().text = Localer.GetText("NoMove");		
	}


	private void ReinitTabsDescription()
	{
	}
}
