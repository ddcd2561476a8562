/*
 * Stand-in for the WaveExploPostProcessing camera effect (a shock-wave distortion drawn over the
 * camera's image). Nothing is drawn: the component sits on the camera, StartIt starts a wave at a
 * screen position and Update spreads it until it has covered the screen, then it stops.
 */
using UnityEngine;

public class WaveExploPostProcessing : MonoBehaviour
{
	// The wave's radius grows by speed, in screen fractions, each 1/60 s, up to the whole screen.
	private const float FULL_RADIUS = 1f;

	// Holds the effect when there is no camera to put it on.
	private static GameObject _noCameraHolder;

	private Vector3 _center;
	private float _speed;
	private float _radius;
	private bool _running;

	/// <summary>The effect on the camera, added on first use (on a holder object when there is no camera).</summary>
	public static WaveExploPostProcessing Get(Camera camera)
	{
		GameObject holder;
		if (camera)
		{
			holder = camera.gameObject;
		}
		else
		{
			if (!_noCameraHolder)
			{
				_noCameraHolder = new GameObject("WaveExploPostProcessing");
			}
			holder = _noCameraHolder;
		}
		WaveExploPostProcessing effect = holder.GetComponent<WaveExploPostProcessing>();
		if (!effect)
		{
			effect = holder.AddComponent<WaveExploPostProcessing>();
		}
		return effect;
	}

	public void StartIt(Vector3 screenPosition, float speed)
	{
		_center = screenPosition;
		_speed = speed;
		_radius = 0f;
		_running = true;
	}

	void Update()
	{
		if (!_running)
		{
			return;
		}
		_radius += _speed * Time.deltaTime * 60f;
		if (_radius >= FULL_RADIUS)
		{
			_running = false;
		}
	}
}
