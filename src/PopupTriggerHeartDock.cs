/*
 * Heart-dock popup trigger that chooses between two popups: the vertical one while the player's
 * lives are below the maximum, and the inherited Popup otherwise. The vertical popup is created on
 * first show or hide, parented like the base popup, optionally given its own sorting canvas, and
 * starts hidden with its localized text. Hiding closes both popups.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PopupTriggerHeartDock : PopupTrigger {

    public UnityEngine.Object PopupPrefabVertical;
    public GameObject PopupVertical;
    public string TextIdVertical;
	
	protected override void ShowPopup() {
		_isOver = true;	
		
		CheckPopupVertical();
		DontUpdatepos = false;

		// isFull is true when lives are below MAX_LIVES_COUNT, and that case shows the vertical
		// popup.
		var isFull = Singleton<GameManager>.Instance.Player.Lives < Consts.MAX_LIVES_COUNT;
		if (isFull) {
			PopupVertical.GetComponent<AutosizedPopup>().ShowPopup ();
		} 
		else {
			Popup.GetComponent<AutosizedPopup> ().ShowPopup ();
		}
	}
	
	private void CheckPopupVertical() {
		if (PopupVertical == null) {
			PopupVertical = (GameObject)Instantiate(PopupPrefabVertical);
			if (_parentForPopup != null) {
				PopupVertical.transform.SetParent(_parentForPopup, false);
			} else {
				var parent = transform;
				// With no explicit parent, it climbs ParentForPopupCascade levels: 2 means the
				// grandparent, and 0 means this transform.
				for (int i = 0; i < ParentForPopupCascade; ++i) {
					parent = parent.parent;
				}
				PopupVertical.transform.SetParent(parent);
			}

			// Only a non-empty layer name gets an overriding canvas, so the popup sorts on that
			// layer at CanvasSortingOrder.
			if (CanvasLayer != string.Empty) {
				var canvas = PopupVertical.AddComponent<Canvas>();
				canvas.overrideSorting = true;
			    canvas.sortingLayerName = CanvasLayer;
			    canvas.sortingOrder = CanvasSortingOrder;
			}
            PopupVertical.transform.SetAsLastSibling();

			// A newly created popup is hidden at once, so it appears only when ShowPopup is
			// called.
			PopupVertical.GetComponent<AutosizedPopup>().HidePopupForce();
			PopupVertical.GetComponent<AutosizedPopup>().SetText(Localer.GetText(TextIdVertical));
		}
	}
	
	public override void HidePopup() {
		_isOver = false;
		
		CheckPopupVertical();
		DontUpdatepos = false;
        PopupVertical.GetComponent<AutosizedPopup>().HidePopup();
		Popup.GetComponent<AutosizedPopup>().HidePopup();
	}
}
