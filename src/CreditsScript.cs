/*
 * Scrolls the credits text upward while two stacked images crossfade through AvailableSprites
 * every 5 s. When the scroll ends, or on a click, it returns to the main menu. Locked blocks input
 * for the first 0.5 s. It also makes CloseCredits act only once, whether the click or the
 * end-of-scroll Invoke reaches it first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CreditsScript : MonoBehaviour {
	public List<Sprite> AvailableSprites;
	public Text AText;
	public Image ImageA;
	public Image ImageB;

	public bool IsCurrentA { get; set; }
	public bool Locked { get; set; }
	public int CurrentImage { get; set; }

	// Use this for initialization
	public virtual void InitCredits() {
		Locked = true;
		Invoke("Unlock", 0.5f);
		IsCurrentA = true;
		CurrentImage = 0;
		Helpers.SetAlpha(ImageB.gameObject, 0f);
		ImageB.sprite = AvailableSprites[CurrentImage];
		ImageA.sprite = AvailableSprites[CurrentImage];
		Invoke("StartText", 0.1f);
	}

	private void StartText() {
		float yOfTextObj = AText.transform.GetComponent<RectTransform>().sizeDelta.y;
		// The text starts at -h/2 - 384 and ends at h/2 + 384, taking h/60 seconds; with h = 1200
		// it moves from -984 to 984 over 20 s.
		float moveDelta = -(yOfTextObj / 2f) - 384f;
		var targetPos = new Vector3(0f, moveDelta, 0f);
		AText.transform.localPosition = targetPos;
		var finishPos = new Vector3(0f, moveDelta + yOfTextObj + 768f, 0f);
		float speed = yOfTextObj / 60f;
		LeanTween.moveLocal(AText.gameObject, finishPos, speed);
		Invoke("CloseCredits", speed);
		Invoke("ChangeImage", 5f);
	}

	private void Unlock() {
		Locked = false;
	}
	
	protected virtual void UpdateInput() {
		if(Input.GetMouseButtonUp(0)) {
			CloseCredits();
		}
	}

	private void CloseCredits() {
		if(!Locked) {
			Locked = true;
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		}
	}

	private void ChangeImage() {
		LeanTween.cancel(ImageA.gameObject);
		LeanTween.cancel(ImageB.gameObject);
		CurrentImage++;

		if(CurrentImage >= AvailableSprites.Count) {
			CurrentImage = 0;
		}

		// IsCurrentA picks which image gets the next sprite and fades in while the other fades
		// out; the flag flips on every change.
		if(IsCurrentA) {
			ImageA.sprite = AvailableSprites[CurrentImage];
			ImageA.CrossFadeAlpha(1f, 1f, false);
			ImageB.CrossFadeAlpha(0f, 1f, false);
		} else {
			ImageB.sprite = AvailableSprites[CurrentImage];
			ImageB.CrossFadeAlpha(1f, 1f, false);
			ImageA.CrossFadeAlpha(0f, 1f, false);
		}

		IsCurrentA = !IsCurrentA;
		Invoke("ChangeImage", 5f);
	}
	
	// Update is called once per frame
	private void Update () {
		if(!Locked) {
			UpdateInput();
		}
	}
}
