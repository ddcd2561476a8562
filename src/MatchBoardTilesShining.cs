/*
 * Shine starts a timer. After Delay seconds, Update runs one glow sweep that tweens the x offset
 * of "_MKGlowTex" on Material from _startOffset to _endOffset over _speed seconds.
 */
using UnityEngine;

public class MatchBoardTilesShining : MonoBehaviour {

    public Material Material;


    public float Delay;
    
    float _startOffset = 0.5f;
    float _endOffset;

    float _speed = 0.45f;

    float _timer;

    // Use this for initialization
    void Start () {
        // A negative timer means idle. Update only counts while the timer is 0 or more.
        _timer = -1f;
    }
	
	// Update is called once per frame
	void Update () {
        if (_timer >= 0f) {
            _timer += Time.deltaTime;

            if (_timer >= Delay) {
                // The timer is reset before the sweep, so each Shine call gives exactly one sweep.
                _timer = -1f;
                MakeBlick();
            }
        }
    }

    public void Shine() {
        _timer = 0f;
    }

    private void MakeBlick() {
        if (Material != null) {
            LeanTween.value(gameObject, _startOffset, _endOffset, _speed).setOnUpdate((float val) =>
            {
                Material.SetTextureOffset("_MKGlowTex", new Vector2(val, 0f));
            });
        }
    }
}
