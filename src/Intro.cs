/*
 * Plays the opening narration scene: the picture slowly scales, a voice clip plays with its
 * localized caption, and a skip button appears. Start lowers the music, fades in from black and
 * launches the narration coroutine. Whether the clip ends or the player skips, OnEndNarrator runs
 * once, guarded by _canSkip. It fades to black, then HideBlackImage hides the scene elements and
 * fades back, then CloseIntro raises the intro-complete event, switches to map music and destroys
 * this object. Pixel-perfect rendering on UICanvas is off for the scene and turned back on at the
 * end.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using static GameData;

public class Intro : MonoBehaviour {

    /// <summary>
    /// True only between the start of the voice and OnEndNarrator, so the end sequence cannot run
    /// before narration or twice.
    /// </summary>
    private bool _canSkip;
    public CanvasGroup SkipButtonGroup;
    public Image Image;
    public Image BlackImage;
    public Text AText;
    public Image Shadow;
    public AudioClip _clip;

    void Start() {
        MusicManager.PlayTrack("Track_9", 2f);
        GetComponent<AudioSource>().volume = Singleton<GameManager>.Instance.Settings.User.VoiceVolume;

        // Music is only ever lowered to the intro level after 1 s, never raised.
        if (MapConsts.INTRO_MUSIC_VOLUME < Singleton<GameManager>.Instance.Settings.User.MusicVolume) {
            Invoke("ChangeVolumeForce", 1f);
        }

        _canSkip = false;
        BlackImage.CrossFadeAlpha(0f, 1f, false);
        SkipButtonGroup.alpha = 0f;
        // The zoom lasts twice the clip length, or 7 s without a clip; a 5 s clip gives a 10 s
        // zoom.
        float lenght = 7f;
        if (_clip != null) {
            lenght = _clip.length * 2f;
        }
        LeanTween.scale(Image.gameObject, new Vector3(1f, 1f, 1f), lenght);

        GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = false;

        AText.gameObject.GetComponent<CanvasGroup>().alpha = 0f;

        StartCoroutine(PlayVoiceCoroutine(2.8f, "intro", _clip));
        SkipButtonGroup.gameObject.SetActive(false);
        SkipButtonGroup.transform.GetComponent<UIButton>().Label = Localer.GetText("Skip");

        transform.localScale = Vector3.one;
        
    }

    void Update() {
    
    }

    private void ChangeVolumeForce() {
        MusicManager.setMusicVolume(MapConsts.INTRO_MUSIC_VOLUME, 0f);
    }

    protected IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, AudioClip clip) {
        yield return new WaitForSeconds(adelay);
        AText.text = Localer.GetText(dialogName + "_text");
        GetComponent<AudioSource>().clip = clip;
        GetComponent<AudioSource>().Play();
        _canSkip = true;

        Helpers.FadeInCanvasGroup(AText.gameObject, AText.gameObject.GetComponent<CanvasGroup>(), 0.5f, true);
        yield return new WaitForSeconds(2f);
        SkipButtonGroup.gameObject.SetActive(true);
        Helpers.FadeInCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, 1.0f, true);

        if (clip != null) {
            // The 2 s caption wait plus clip.length - 2 makes the end sequence start as the clip
            // finishes.
            yield return new WaitForSeconds(clip.length - 2f);
        } else {
            yield return new WaitForSeconds(1.0f);
        }
       
        // A skip during the waits has already cleared _canSkip, so the end sequence does not run
        // again.
        if (_canSkip) {
            OnEndNarrator();   
        }
    }

    public void ButtonSkipOnClick() {
        if (_canSkip) {    
            OnEndNarrator();
        }
    }

    private void OnEndNarrator() {
        _canSkip = false;
        GetComponent<AudioSource>().Stop();

        BlackImage.CrossFadeAlpha(1f, 1f, false);

        // The 1.1 s delay lets the 1 s fade to black finish before the scene elements are hidden.
        Invoke("HideBlackImage", 1.1f);

        LeanTween.cancel(SkipButtonGroup.gameObject);
        Helpers.FadeOutCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, 0.25f, true);

        SkipButtonGroup.transform.GetComponent<UIButton>().Disable();
    }

    private void HideBlackImage() {
        BlackImage.CrossFadeAlpha(0f, 1f, false);
        BlackImage.GetComponent<CanvasGroup>().blocksRaycasts = true;

        Image.gameObject.SetActive(false);
        AText.gameObject.SetActive(false);
        Shadow.gameObject.SetActive(false);

        Invoke("CloseIntro", 1.1f);
    }

    private void CloseIntro() {
        transform.parent.SetParent(null);
        var data = new EventData(TriggerEventId.OnIntroCompleteEvent);
        Singleton<GameManager>.Instance.EventManager.CallOnIntroCompleteEvent(data);
        Destroy(gameObject, 0.1f);
        MusicManager.PlayMapTrack();

        GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = true;
    }
}
