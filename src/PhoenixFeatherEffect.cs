/*
 * Short-lived feather-use effect: on Start it scales from zero, fades in over 0.4 s and plays its
 * sound. After 2.5 s it fades out over 0.5 s and is destroyed 0.6 s later, 0.1 s after the fade
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PhoenixFeatherEffect : MonoBehaviour {

    public CanvasGroup Group;

    void Start() {
        name = "PhoenixFeatherEffect";
        transform.localScale = new Vector3(0f, 0f, 1f);
        LeanTween.scale(gameObject.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
        Group.alpha = 0f;
        Helpers.FadeInCanvasGroup(gameObject, Group, 0.4f, false);

        Invoke("HideEffect", 2.5f);

        MusicManager.playSound("phoenix_feather_use");
    }

    private void HideEffect() {
        Helpers.FadeOutCanvasGroup(gameObject, Group, 0.5f, false);
        Destroy(gameObject.gameObject, 0.6f);
    }
}
