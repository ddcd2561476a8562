/*
 * One friend row whose toggle reports its on or off state to the parent SelectFriendsScript, when
 * a parent is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendElementController : MonoBehaviour {
    public Text FriendName;
    public Toggle CheckBox;
    public SelectFriendsScript Parent;

    public void OnCheckBoxChangeState(bool state) {
        if (Parent != null) {
            Parent.OnItemStateChanged(this, state);
        }
    }

    /// <summary>
    /// Flipping isOn raises the toggle's value-changed event, which reaches the parent if
    /// OnCheckBoxChangeState is wired to that event.
    /// </summary>
    public void ModeButtonOnClick() {
        CheckBox.isOn = !CheckBox.isOn;
    }
}
