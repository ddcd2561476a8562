/*
 * A two-image avatar carousel in which ImageA always shows AvatarId. On each arrow click, ImageB
 * takes the old sprite and slides out while ImageA slides in the new one from the opposite side.
 * _canSlide blocks clicks until the slide ends, and it starts false, so clicks do nothing until
 * ResetPicker has run.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AvatarPicker : MonoBehaviour {

	private const float SLIDE_SPEED = 0.2f;

	public float AvatarSize;
	public int AvatarId;
	public Image ImageA;
	public Image ImageB;

	private bool _canSlide;

	public List<Sprite> Sprites;

	public void ResetPicker() {
		SetAvatarForce(0);
	}

	private void SetAvatarForce(int id) {
		AvatarId = id;
		LeanTween.cancel( ImageA.gameObject );
		LeanTween.cancel( ImageB.gameObject );
		ImageB.transform.localPosition = new Vector3(-AvatarSize, -AvatarSize, 0f);
		ImageA.transform.localPosition = Vector3.zero;
		ImageA.sprite = Sprites[AvatarId];
		_canSlide = true;
	}

	public void ToLeftOnClick() {
		if(!_canSlide) {
			return;
		}
		_canSlide = false;
		AvatarId--;
		// The index wraps around: with 4 sprites, left from 0 gives 3, and right from 3 gives 0.
		if(AvatarId < 0) {
			AvatarId = Sprites.Count - 1;
		}
		ImageB.sprite = ImageA.sprite;
		ImageB.transform.localPosition = Vector3.zero;
		ImageA.sprite = Sprites[AvatarId];
		ImageA.transform.localPosition = new Vector3(AvatarSize, 0f, 0f);
		LeanTween.moveLocalX( ImageA.gameObject, 0f, SLIDE_SPEED );
		// Only ImageB's tween re-enables clicks; both tweens use SLIDE_SPEED, so they end
		// together.
		LeanTween.moveLocalX( ImageB.gameObject, -AvatarSize, SLIDE_SPEED).setOnComplete(() => {
			_canSlide = true;
		});
	}

	public void ToRightOnClick() {
		if(!_canSlide) {
			return;
		}
		_canSlide = false;
		AvatarId++;
		if(AvatarId >= Sprites.Count) {
			AvatarId = 0;
		}
		ImageB.sprite = ImageA.sprite;
		ImageB.transform.localPosition = Vector3.zero;
		ImageA.sprite = Sprites[AvatarId];
		ImageA.transform.localPosition = new Vector3(-AvatarSize, 0f, 0f);
		LeanTween.moveLocalX( ImageA.gameObject, 0f, SLIDE_SPEED );
		LeanTween.moveLocalX( ImageB.gameObject, AvatarSize, SLIDE_SPEED).setOnComplete(() => {
			_canSlide = true;
		});
	}
}
