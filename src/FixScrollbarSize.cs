/*
 * Each time the scrollbar is enabled, resets its size to zero at the end of a frame, and keeps the
 * handle hidden until one more frame has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FixScrollbarSize : MonoBehaviour {

    Scrollbar _scrollbar;
    Image _handleImage;

	// Use this for initialization
	void Awake () {
        _scrollbar = GetComponent<Scrollbar>();
        _handleImage = _scrollbar.handleRect.GetComponent<Image>();
	}

    void OnEnable() {
        StartCoroutine(FixSize());
    }

    /// <summary>
    /// Awake runs before OnEnable, so both fields are set by now. If the object is disabled partway
    /// through, Unity stops this coroutine with the handle still hidden, and the next OnEnable
    /// starts it again.
    /// </summary>
    IEnumerator FixSize() {
        _handleImage.enabled = false;
        yield return new WaitForEndOfFrame();
        _scrollbar.size = 0;

        yield return new WaitForEndOfFrame();

        _handleImage.enabled = true;
    }
}
