/*
 * Moves the object 20 units right and back from its starting x, one second each way, in an endless
 * chain of tweens that starts 0.1 seconds after Start.
 */
using UnityEngine;

public class BouncingArrow : MonoBehaviour
{

    private const float BOUNCING_MOVE_MAX = 20.0f;
    private float _startPositionX;

    void Start()
    {
        _startPositionX = transform.localPosition.x;

        Invoke("MoveRight", 0.1f);
    }

    public void MoveRight()
    {
        LeanTween.moveLocalX(gameObject, _startPositionX + BOUNCING_MOVE_MAX, 1.0f).setEase(LeanTweenType.easeInSine).setOnComplete(
            () =>
            {
                MoveLeft();
            }
            );
    }

    void MoveLeft()
    {
        LeanTween.moveLocalX(gameObject, _startPositionX, 1.0f).setEase(LeanTweenType.easeOutSine).setOnComplete(
            () =>
            {
                MoveRight();
            }
            );
    }

    void OnDestroy()
    {
        // Cancelling the tweens stops their completion callbacks from starting the next move.
        LeanTween.cancel(gameObject);
    }
}
