/*
 * Plays the Animator clip "clip1" Count times, waiting Delay seconds between plays. Each call to
 * OnEndAnimation counts one finished play. After the last play the object fades out and its parent
 * is destroyed.
 */
using UnityEngine;

public class UnlockObstacleAnimController : MonoBehaviour {

    public ParticleSystem[] Particles;
    public Animator Anim;

    public int EmitCount = 20;
    
    public int Count = 3;
    public float Delay = 0.3f;

    public bool PlayOnStart = true;

    private int _count;

    void Start() {
        _count = Count;
        if (PlayOnStart) {
            PlayAnim();
        }
    }

    public void EmitParticle() {
        foreach (ParticleSystem system in Particles) {
            system.Emit(EmitCount);
        };
    }

    /// <summary>
    /// With Count 3, the first play starts at 3. End calls leave 2 and 1, which trigger replays,
    /// then 0, which starts the fade, for three plays in all. A Count of 0 or less fades after the
    /// first play.
    /// </summary>
    public void OnEndAnimation() {
        _count--;
        if (_count > 0) {
            Invoke("PlayAnim", Delay);
        } else {
            LeanTween.alpha(this.transform.gameObject, 0f, UIConsts.HIDE_TWEEN_TIME).setOnComplete(() => {
                // This removes the parent, not only this object, so the whole obstacle visual
                // disappears.
                Destroy(transform.parent.gameObject);
            });
        }
    }

    private void PlayAnim() {
        Anim.Play("clip1");
    }

    public void Play() {
        _count = Count;
        PlayAnim();
    }
}
