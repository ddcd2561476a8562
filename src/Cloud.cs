/*
 * Bobs a cloud up and down by 0.03 units from the position it had in Awake, each cloud at its own
 * speed between 1 and 1.5. The bobbing coroutine runs only while some camera renders the cloud: it
 * starts on becoming visible and stops on becoming invisible.
 */
using UnityEngine;
using System.Collections;

public class Cloud: MonoBehaviour
{
	#region Members

	private Vector3 pos1;
	private Vector3 pos2;
	
	private static float MOVE_Y = 0.03f;
	private static float MOVE_Y_TIME_MIN = 1f;
	private static float MOVE_Y_TIME_MAX = 1.5f;
	
	private float _moveTime;
	private Coroutine animate = null;

	#endregion

	#region MonoBehaviour events
	private void Awake()
	{
		
		pos1 = this.transform.position;
		pos2 = new Vector3(this.transform.position.x, this.transform.position.y + MOVE_Y, this.transform.position.z);
		
		_moveTime = Random.Range(MOVE_Y_TIME_MIN, MOVE_Y_TIME_MAX);
	}
	
	private IEnumerator AnimateCoroutine()
	{
		
		yield return new WaitForSeconds(Random.Range(0f, 0.5f));
		
		while (true)
		{
			
			// PingPong over Time.time * _moveTime takes 2 / _moveTime seconds per full
			// up-and-down: 1.6 seconds at a speed of 1.25.
			this.transform.position = Vector3.Lerp(pos1, pos2, Mathf.PingPong(Time.time * _moveTime, 1f));
			yield return null;
		}
	}
	
	private void OnBecameVisible()
	{
		// The null check prevents a second coroutine from being started if the visible callback
		// fires again.
		if (animate == null)
		{
			animate = StartCoroutine(AnimateCoroutine());
		}
	}
	
	private void OnBecameInvisible()
	{
		if (animate != null)
		{
			StopCoroutine(animate);
			animate = null;
		}
	}
	#endregion
}
