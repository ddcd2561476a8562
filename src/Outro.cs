/*
 * Runs the narrated ending. Play dims the screen with a shadow, slides the map up, and starts the
 * ending music and the first voiced line. Each OK click advances _state to the next line, and the
 * third click closes the sequence. Each line's text and voice clip share one localization id.
 * Close hides the parent controller and asks for the final confirmation window, handing it the
 * shadow created here.
 */
using UnityEngine;
using UnityEngine.UI;

public class Outro : MonoBehaviour {

	public CanvasGroup Group_0;
	public CanvasGroup Group_1;
	public CanvasGroup Group_text;
	public GameObject ShadowPrefab;
	public Text AText;

	public GameObject Shadow { get; set; }
	private int _state;
	public AudioSource ASource;

	public void Play() {
		ShowShadow();
		GameObject map = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
		map.GetComponent<MapMainMenuWindowUIController>().SlideUp(0.5f);
		_state = 0;
		MusicManager.PlayTrack("Track_9", 2f);
		ASource.volume = Singleton<GameManager>.Instance.Settings.User.VoiceVolume;
		// Music is only lowered to INTRO_MUSIC_VOLUME, never raised above the user's setting.
		if(MapConsts.INTRO_MUSIC_VOLUME < Singleton<GameManager>.Instance.Settings.User.MusicVolume) {
			MusicManager.setMusicVolume(MapConsts.INTRO_MUSIC_VOLUME, 1f);
		}
		Group_text.alpha = 1f;
		Group_0.alpha = 1f;
		Group_1.alpha = 0f;
		AText.text = Localer.GetText("outro_0");
		// The delayed call is tied to AText's object, so a ChangeText started within 0.5 s cancels
		// this first voice line.
		LeanTween.delayedCall(AText.gameObject, 0.5f, () => {
			ASource.clip = MusicManager.GetSound("outro_0");
			ASource.Play();
		});
	}

	private void ChangeVolumeForce() {
		MusicManager.setMusicVolume(MapConsts.INTRO_MUSIC_VOLUME, 0f);
	}

	private void ChangeText(string id) {
		var obj = AText.gameObject;
		LeanTween.cancel(obj);
		float f = 0.5f;
		// The fade-out time scales with the current text alpha: a text at 0.4 alpha fades in 0.2
		// s, and the swap follows right after.
		f *= Group_text.alpha;
		Helpers.FadeOutCanvasGroup(obj, Group_text, f, false);
		LeanTween.delayedCall(obj, f, () => {
			LeanTween.cancel(obj);
			AText.text = Localer.GetText(id);
			Helpers.FadeInCanvasGroup(obj, Group_text, 0.5f, false);
			ASource.clip = MusicManager.GetSound(id);
			ASource.Play();
		});
	}

	public void ButtonOkOnClick() {
		_state++;
		// Clicks after the third do nothing, since no branch matches _state above 3.
		if(_state == 3) {
			Close();
		} else if(_state == 1) {
			Helpers.FadeInCanvasGroup(Group_1.gameObject, Group_1, 1f, false);
			ChangeText("outro_1");
		} else if(_state == 2) {
			ChangeText("outro_2");
		}
	}

	private void Close() {
		OutroUIController outroCtrl = base.transform.parent.GetComponent<OutroUIController>();
		outroCtrl.Hide();

		EventData eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
		if(!Singleton<GameManager>.Instance.Player.IsAllBadgesCollected()) {
			eventData.Data["type"] = "final_not_200";
		} else {
			eventData.Data["type"] = "final_200";
			Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("final_200");
		}
		eventData.Data["parameter"] = string.Empty;
		eventData.Data["shadow"] = Shadow;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}

	private void ShowShadow() {
		Transform ui_front_parent = base.transform.parent.parent;
		Shadow = (GameObject)Instantiate(ShadowPrefab);
		Shadow.name = "outro_shadow";
		Shadow.transform.SetParent(ui_front_parent, false);
		// As the last sibling under the parent's parent, the shadow draws over the other UI there;
		// it fades in from zero alpha.
		Shadow.transform.SetAsLastSibling();
		Shadow.transform.localScale = Vector3.one;
		CanvasGroup shadowGroup = Shadow.GetComponent<CanvasGroup>();
		shadowGroup.alpha = 0f;
		Helpers.FadeInCanvasGroup(Shadow, shadowGroup, 0.5f, false);
	}
}
