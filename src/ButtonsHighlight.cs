/*
 * Shows the highlight image while the pointer is over a button and hides it on leave, via
 * OnEnterButton and OnLeaveButton called from event hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonsHighlight : MonoBehaviour {

	public GameObject HighlightImage;

	public void OnEnterButton(){
		HighlightImage.SetActive (true);
	}
	public void OnLeaveButton(){
		HighlightImage.SetActive (false);
	}
}
