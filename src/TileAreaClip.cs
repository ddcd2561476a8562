/*
 * Awake gives this sprite a clip-area material that hides a border of the texture and adds a child
 * sprite drawn over it on the "Blockers" layer. ShowAll then widens the clip bounds to show the
 * whole texture. The four bounds _MinX, _MaxX, _MinY and _MaxY are in texture coordinates from 0
 * to 1. ShowAll relies on _mat, which Awake creates.
 */
using UnityEngine;

public class TileAreaClip : MonoBehaviour {

	Material _mat;

	SpriteRenderer myRenderer;

	void Awake() {

		GameObject g = new GameObject();

		g.transform.SetParent (gameObject.transform, false);

		SpriteRenderer s = g.AddComponent<SpriteRenderer>();
		
		s.sortingLayerName = "Blockers";
		s.sortingOrder = 1;
		s.sprite = Resources.Load ("art/match3/board/top_item_in_rock", typeof(Sprite)) as Sprite;

		_mat = new Material (Shader.Find ("Sprites/ClipArea"));

		myRenderer = gameObject.GetComponent<SpriteRenderer>();

		myRenderer.material = _mat;

		float oft;

		float x = myRenderer.sprite.texture.width;
		float y = myRenderer.sprite.texture.height;

		// This is the inset per side in texture units: half of what the sprite rect exceeds
		// HALF_TILE_SIZE plus 22 pixels. For a 200-pixel rect, a HALF_TILE_SIZE.x of 100 and a
		// 512-pixel texture, that is (200 - 100 - 22) / 2 / 512 ≈ 0.076.
		oft = (myRenderer.sprite.rect.width - MatchConsts.HALF_TILE_SIZE.x - 22f) / 2f / x;
		_mat.SetFloat ("_MinX", myRenderer.sprite.rect.position.x / x + oft);
		_mat.SetFloat ("_MaxX", (myRenderer.sprite.rect.position.x + myRenderer.sprite.rect.width) / x - oft);

		oft = (myRenderer.sprite.rect.height - MatchConsts.HALF_TILE_SIZE.y - 22f) / 2f / y;
		_mat.SetFloat ("_MinY", myRenderer.sprite.rect.position.y / y + oft);
		_mat.SetFloat ("_MaxY", (myRenderer.sprite.rect.position.y + myRenderer.sprite.rect.height) / y - oft);
	}

	void createTweenerForBorder(string borderName, float toValue) {
		// Each tween starts from the material's current value, so a partly revealed area keeps
		// growing from where it is.
		LeanTween.value (gameObject, _mat.GetFloat (borderName), toValue, 0.2f).setOnUpdate( (float val) => {
			_mat.SetFloat (borderName, val);
		});
	}

	public void ShowAll() {
		createTweenerForBorder ("_MinX", 0f);
		createTweenerForBorder ("_MinY", 0f);
		createTweenerForBorder ("_MaxX", 1f);
		createTweenerForBorder ("_MaxY", 1f);
	}
}
