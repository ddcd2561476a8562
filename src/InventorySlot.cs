/*
 * Shows one inventory item as icon and count, with a tooltip popup naming it. InitSlot must run
 * first: it finds the children, creates the popup as a sibling of the slot, hides it and hands it
 * to the PopupTrigger. RefillSlot then sets the item, forces the popup hidden and refreshes its
 * localized text.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour {
	private const float SHOW_HIDE_SPEED = 0.2f;
	public GameObject InventoryPopupPrefab;
	public Text Text { get; set; }
	public Image Icon {get;set;}
	public GameObject Popup{ get; set; }

	protected GameData.ItemType _type;
	public PopupTrigger Trigger;

	public void InitSlot(){
		Icon = transform.Find("Icon").GetComponent<Image>();
		Text = transform.Find("Text").GetComponent<Text>();
		Popup = Instantiate (InventoryPopupPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
		// Parented to the slot's parent, not the slot, keeping local values, then centred at the
		// parent's origin.
		Popup.transform.SetParent(transform.parent, false);
		Popup.transform.localPosition = new Vector3(0f, 0f, 0f);
		AutosizedPopup autosizedPopup = Popup.GetComponent<AutosizedPopup> ();
		autosizedPopup.HidePopupForce ();
		Trigger.SetPopup (Popup);
	}
	public void RefillSlot(GameData.ItemType atype, int count,Sprite sprite){
		_type = atype;
		HidePopupForce ();
		// ItemType.None empties the slot: icon, count and trigger are hidden and the tooltip text
		// becomes empty.
		if (_type == GameData.ItemType.None) {
			Icon.gameObject.SetActive (false);
			Text.gameObject.SetActive (false);
			Trigger.SetActive (false);
		} else {
			Icon.gameObject.SetActive (true);
			Icon.sprite = sprite;
			Icon.SetNativeSize ();
			Text.gameObject.SetActive (true);
			Text.text = count.ToString ();
			Trigger.SetActive (true);
		}
		ReInit ();
	}
	void HidePopupForce()
	{
		// Cancelling any running tween first stops a fade in progress from bringing the popup back
		// after alpha is zeroed.
		LeanTween.cancel (Popup);
		Popup.GetComponent<CanvasGroup> ().alpha = 0f;
	}
	// Update is called once per frame
	void Update () {
		
	}
	private void ReInit() {
		AutosizedPopup autosizedPopup = Popup.GetComponent<AutosizedPopup> ();
		if (_type != GameData.ItemType.None) {
			autosizedPopup.SetText (Localer.GetText (_type.ToString ()));
		} else {
			autosizedPopup.SetText (string.Empty);
		}
	}
}
