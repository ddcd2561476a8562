/*
 * Forwards clicks and drag starts from a UI button to an ancestor through SendMessage, with a
 * cooldown against repeated triggers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PowerUpUIButton : MonoBehaviour
{
    private Button _btn;
    private bool _active = true;
    public bool ClickSound = true;
    public int CascadeLevel = 1;

    void Awake()
    {
        _btn = GetComponent<Button>();
        var nav = _btn.navigation;
        nav.mode = Navigation.Mode.None;
        _btn.navigation = nav;
    }

    public void PointerDown(BaseEventData data)
    {
    }

    void SendMessageToHandler(string message)
    {
        if (_active)
        {
            if (ClickSound)
            {
                MusicManager.playSound("button_click");
            }

            _active = false;
            Invoke("antiMuliClick", UIConsts.ANTI_MULTI_CKLICK_TIMEOUT);
            Transform t = transform.parent;
            // CascadeLevel 1 targets the parent, 2 the grandparent, and so on. The message name is
            // this object's name plus the suffix, e.g. OnClick on an object named Shop becomes
            // ShopOnClick.
            if (CascadeLevel > 1)
            {
                for (int i = 1; i < CascadeLevel; ++i)
                {
                    t = t.parent;
                }
            }
            // RequireReceiver makes Unity log an error when no component on the target has that
            // method.
            t.SendMessage(this.name + message, null, SendMessageOptions.RequireReceiver);
        }
    }

    public void PointerBeginDrag(BaseEventData data)
    {
        SendMessageToHandler("OnDragged");
    }

    public void PointerClick(BaseEventData data)
    {
        SendMessageToHandler("OnClick");
    }

    void antiMuliClick()
    {
        _active = true;
    }

    //! disable
    public void Disable()
    {
        _btn.interactable = false;
    }

    //! enable
    public void Enable()
    {
        // Enabling is skipped while the cooldown runs.
        if (_active)
            _btn.interactable = true;
    }

    public bool IsActive()
    {
        return _active && _btn.interactable;
    }
}
