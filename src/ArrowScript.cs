/*
 * A bouncing tutorial arrow. SetFrom... sets the side it points from (the arrow rests a little
 * away on that side and bounces toward the target); ShowArrow fades it in and starts the bounce
 * with LeanTween, HideArrow fades it out and stops it.
 */
using UnityEngine;

public class ArrowScript : MonoBehaviour
{
	/// <summary>
	/// Bounce distance in the arrow's local units and time of one way.
	/// </summary>
	public float BounceDistance = 20f;
	public float BounceTime = 0.4f;
	public const float FADE_TIME = 0.25f;

	private Vector3 _direction = Vector3.down;
	private Vector3 _basePos;
	private bool _baseSet = false;
	private bool _showing = false;

	public void SetFromLeftToRight()
	{
		SetDirection(Vector3.right, -90f);
	}

	public void SetFromRightToLeft()
	{
		SetDirection(Vector3.left, 90f);
	}

	public void SetFromBottomToTop()
	{
		SetDirection(Vector3.up, 180f);
	}

	public void SetFromTopToBottom()
	{
		SetDirection(Vector3.down, 0f);
	}

	private void SetDirection(Vector3 direction, float angle)
	{
		_direction = direction;
		transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}

	public void ShowArrow()
	{
		gameObject.SetActive(true);
		_showing = true;
		if (!_baseSet)
		{
			_basePos = transform.localPosition;
			_baseSet = true;
		}
		LeanTween.cancel(gameObject);
		transform.localPosition = _basePos - _direction * BounceDistance;
		SetAlpha(0f);
		LeanTween.value(gameObject, 0f, 1f, FADE_TIME).setOnUpdate((float val) => SetAlpha(val));
		Bounce();
	}

	private void Bounce()
	{
		if (!_showing)
		{
			return;
		}
		Vector3 from = _basePos - _direction * BounceDistance;
		LeanTween.value(gameObject, from, _basePos, BounceTime)
			.setEase(LeanTweenType.easeInOutSine)
			.setLoopPingPong()
			.setOnUpdate((Vector3 val) => transform.localPosition = val);
	}

	public void HideArrow()
	{
		if (!_showing)
		{
			return;
		}
		_showing = false;
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, 1f, 0f, FADE_TIME)
			.setOnUpdate((float val) => SetAlpha(val))
			.setOnComplete(() =>
			{
				if (_baseSet)
				{
					transform.localPosition = _basePos;
				}
				gameObject.SetActive(false);
			});
	}

	private void SetAlpha(float alpha)
	{
		CanvasGroup group = GetComponent<CanvasGroup>();
		if (group != null)
		{
			group.alpha = alpha;
			return;
		}
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null)
		{
			Color c = sr.color;
			c.a = alpha;
			sr.color = c;
		}
	}
}
