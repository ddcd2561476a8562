/*
 * Shows a large yes/no confirmation with a caption and button labels supplied by the caller, then
 * runs the matching optional callback. OpenForm copies the event data into fields, and ReInit
 * pushes them onto the widgets that Start found. Start must therefore have run before the window
 * opens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ConfirmWindowBigUIController : BaseUIController {
  
    String _pCaption, _pTextYes, _pTextNo;

    UnityEngine.Events.UnityAction _callbackYes = null;
    UnityEngine.Events.UnityAction _callbackNo = null;

    UIButton _buttonYes;
    UIButton _buttonNo;

    Text _caption;

    public override bool OpenForm(EventData e) {

		TryRescale ();
		// Caption and both labels are cast without a key check, so callers must always supply
		// them. The callbacks are optional and default to null.
		_pCaption = (string)e.Data["caption"];
	    _pTextYes = (string)e.Data["textYes"];
	    _pTextNo = (string)e.Data["textNo"];
        _callbackYes = e.Data.ContainsKey("callbackYes")? (UnityEngine.Events.UnityAction)e.Data["callbackYes"] : null;
        _callbackNo = e.Data.ContainsKey("callbackNo") ? (UnityEngine.Events.UnityAction)e.Data["callbackNo"] : null;
        ReInit();

		return true;
	}

    void Start()
    {        
        //Init
        _buttonYes = transform.Find("ButtonBigYes").GetComponent<UIButton>();        
        _buttonNo = transform.Find("ButtonBigNo").GetComponent<UIButton>();

        _caption = transform.Find("ConfirmWindowBigFon/CaptionText").GetComponent<Text>();

	    gameObject.SetActive(false);
    }

    public override void ReInit() {

        base.ReInit();
        
        // ReInit reuses whatever the last OpenForm stored, so calling it before any OpenForm shows
        // null texts.
        _caption.text = _pCaption;
        _buttonYes.Label = _pTextYes;
        _buttonNo.Label = _pTextNo;
	}    

    void ButtonBigYesOnClick() {

        // The window is hidden before the callback runs, so a callback that opens another window
        // does so after this one is closed.
        Hide();
        if (_callbackYes != null) { _callbackYes(); }
    }

    void ButtonBigNoOnClick() {

        Hide();
        if (_callbackNo != null) { _callbackNo(); }
    }
}
