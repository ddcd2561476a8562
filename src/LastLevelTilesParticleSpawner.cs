/*
 * Every 7 seconds, shows a board effect at 0.6 scale for 3.5 seconds. Init must run before the
 * first Update, because Update uses the effect that Init creates.
 */
using UnityEngine;

public class LastLevelTilesParticleSpawner : MonoBehaviour {

	const float TIME_TO_REPEAT_EFFECT = 7f;

	float _timer;

	GameObject _effect;

	public void Init(MatchBoard board) {
		_effect = MatchAnimFabrik.InstantiateBoardEffect (board, "LastLevelTileEffect", gameObject);
		_effect.SetActive (false);
	}

	void Start() {
		// Starting at the repeat time makes the first Update show the effect at once.
		_timer = TIME_TO_REPEAT_EFFECT;
	}

	void Update () {
	
		_timer += Time.deltaTime;

		if (_timer >= TIME_TO_REPEAT_EFFECT) {
			_timer = 0f;

			_effect.SetActive (true);
			_effect.transform.localScale = new Vector3 (0.6f, 0.6f, 1f);
			// The effect hides after 3.5 seconds, while the timer waits 7, so the two never
			// overlap.
			Invoke ("DisableEffect", 3.5f);
		}
	}

	private void DisableEffect() {
		if (_effect != null) {
			_effect.SetActive (false);
		}
	}
}
