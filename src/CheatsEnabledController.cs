/*
 * Shows a banner saying whether match cheats are on, grows it to twice its size over 2.5 seconds
 * and destroys it after 3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheatsEnabledController : MonoBehaviour {
	public Text Text;
	// Use this for initialization
	void Start () {

		LeanTween.scale (this.gameObject, Vector3.one*2f, 2.5f);
		Destroy (this.gameObject, 3f);
		if (MatchCheats.IsCheatEnabled) {
			Text.text = "Cheats enabled!";
		} else {
			Text.text = "Cheats disabled!";
		}
	}
	
}
