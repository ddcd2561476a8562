/*
 * Shakes the board object by jittering its local position.
 */
using UnityEngine;

public class MatchBoardShaker : MonoBehaviour
{
    public void ShakeBoard(float strength, float time)
    {
        // Cancelling first stops an earlier shake on this object. The tween value is unused and
        // only times the shake: each update picks a new random x and y within plus or minus
        // strength, and on completion the board returns to local zero.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, 0f, time, time)
            .setOnUpdate((float val) => {

                transform.localPosition  = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength));
            })
            .setOnComplete(() => {
                transform.localPosition  = Vector3.zero;
        });
    }
}
