/*
 * A placeholder window whose only action sends the player to the main menu scene; Show snaps it to
 * the stop position, and Start disables the home button's popup trigger.
 */
using UnityEngine;

public class TempWindowUIController : BaseUIController {

	private GameObject _homeButton;
	
	// Use this for initialization
	void Start () {
		_homeButton = transform.Find( "MapButtonHome" ).gameObject;
		_homeButton.GetComponent<PopupTrigger> ().enabled = false;
	}
	
	public void MapButtonHomeOnClick()
	{
		GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
	}

	public override void Show()
	{
		gameObject.GetComponent<RectTransform> ().anchoredPosition3D = UIConsts.STOP_POSITION;
	}
}
