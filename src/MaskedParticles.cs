/*
 * A particle effect shown inside a UI mask for a set time. Init resets it and Play starts it; after
 * PlayTime seconds it stops, and its object is destroyed when DestroyOnComplete is set (otherwise
 * the object, such as a checkmark carrying the effect, stays).
 */
using UnityEngine;

public class MaskedParticles : MonoBehaviour
{
    public bool DestroyOnComplete = true;
    public float PlayTime = 1f;

    private float _time;
    private bool _playing;

    public void Init()
    {
        _time = 0f;
        _playing = false;
    }

    public void Play()
    {
        _time = 0f;
        _playing = true;
    }

    void Update()
    {
        if (!_playing)
            return;
        _time += Time.deltaTime;
        if (_time >= PlayTime)
        {
            _playing = false;
            if (DestroyOnComplete)
                Destroy(gameObject);
        }
    }
}
