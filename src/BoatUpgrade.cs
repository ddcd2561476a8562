/*
 * Animates a boat: the Boat child starts tilted 5 degrees, then endlessly bobs to local y -0.01
 * and rocks by -6 degrees (between 5 and -1) on the same 1.3-second ping-pong, while the Wake
 * child breathes to 0.9 scale on a 1.5-second cycle. Both children must exist by name.
 */
using UnityEngine;

public class BoatUpgrade : MonoBehaviour 
{

	#region MonoBehaviour events

	private void Start()
	{
		GameObject bObj = (transform.Find("Boat")).gameObject as GameObject;
		bObj.transform.localRotation = Quaternion.Euler(0, 0, 5);
		
		GameObject wObj = (transform.Find("Wake")).gameObject as GameObject;
		LeanTween.scale(wObj, new Vector3(0.9f, 0.9f, 1f), 1.5f).setLoopPingPong().setLoopCount(-1).setEase(LeanTweenType.easeInOutSine);
		
		LeanTween.moveLocalY(bObj, -0.01f, 1.3f).setLoopPingPong().setLoopCount(-1).setEase(LeanTweenType.easeInOutSine);
		LeanTween.rotateAroundLocal(bObj, new Vector3(0, 0, 1f), -6f, 1.3f).setLoopPingPong().setLoopCount(-1).setEase(LeanTweenType.easeInOutSine);
	}
	#endregion
		 
}
