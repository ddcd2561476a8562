/*
 * Stand-in for the LeanTween tweening library: the static calls the game makes (value, alpha,
 * textAlpha, color, scale, move, moveLocal, moveLocalX/Y, rotateZ, rotateAroundLocal, delayedCall,
 * cancel). As in LeanTween, the tweens are driven by a hidden "~LeanTween" object kept across scene
 * loads, made on first use: its Update advances every tween by Time.deltaTime in the engine's frame
 * loop. A tween whose object is destroyed is dropped without callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween : MonoBehaviour
{
	private static LeanTween _driver;
	private static readonly List<LTDescr> _tweens = new List<LTDescr>();

	void Update()
	{
		if (_driver != this)
		{
			return;
		}

		float dt = Time.deltaTime;
		LTDescr[] running = _tweens.ToArray();
		foreach (LTDescr tween in running)
		{
			if (tween.removed)
			{
				continue;
			}
			if (!tween.gameObject)
			{
				remove(tween);
				continue;
			}

			bool finished;
			try
			{
				finished = tween.Step(dt);
			}
			catch (Exception e)
			{
				Debug.LogError("LeanTween: a tween's update failed and it was dropped: " + e);
				remove(tween);
				continue;
			}

			if (finished && !tween.removed)
			{
				remove(tween);
				if (tween.destroyOnComplete)
				{
					Destroy(tween.gameObject);
				}
				if (tween.onComplete != null)
				{
					tween.onComplete();
				}
			}
		}
	}

	private static GameObject driverObject()
	{
		if (!_driver)
		{
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			_driver = go.AddComponent<LeanTween>();
		}
		return _driver.gameObject;
	}

	/// <summary>
	/// Unlike LeanTween, which keeps a fixed pool of tween slots (400 unless LeanTween.init asks
	/// for more) and logs an error and refuses new tweens once they are all in use, this stub adds
	/// each new tween to a list that has no limit.
	/// </summary>
	private static LTDescr push(GameObject gameObject, float time)
	{
		driverObject();
		LTDescr tween = new LTDescr(gameObject, time);
		_tweens.Add(tween);
		return tween;
	}

	private static void remove(LTDescr tween)
	{
		tween.removed = true;
		_tweens.Remove(tween);
	}

	#region Easing (Penner's equations on a 0..1 ratio)

	internal static float Ease(LeanTweenType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case LeanTweenType.easeOutQuad:
				return -t * (t - 2f);
			case LeanTweenType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case LeanTweenType.easeInCubic:
				return t * t * t;
			case LeanTweenType.easeOutCubic:
				t -= 1f;
				return t * t * t + 1f;
			case LeanTweenType.easeInOutCubic:
				if (t < 0.5f)
				{
					return 4f * t * t * t;
				}
				t = 2f * t - 2f;
				return 0.5f * t * t * t + 1f;
			case LeanTweenType.easeInSine:
				return 1f - (float)Math.Cos(t * Math.PI / 2.0);
			case LeanTweenType.easeOutSine:
				return (float)Math.Sin(t * Math.PI / 2.0);
			case LeanTweenType.easeInOutSine:
				return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			case LeanTweenType.easeInBack:
				return t * t * ((s + 1f) * t - s);
			case LeanTweenType.easeOutBack:
				t -= 1f;
				return t * t * ((s + 1f) * t + s) + 1f;
			case LeanTweenType.easeInOutBack:
			{
				const float s2 = s * 1.525f;
				t *= 2f;
				if (t < 1f)
				{
					return 0.5f * (t * t * ((s2 + 1f) * t - s2));
				}
				t -= 2f;
				return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
			}
			case LeanTweenType.easeInOutBounce:
				return t < 0.5f ? (1f - bounceOut(1f - 2f * t)) * 0.5f : (1f + bounceOut(2f * t - 1f)) * 0.5f;
			default:
				return t;
		}
	}

	private static float bounceOut(float t)
	{
		const float n = 7.5625f;
		const float d = 2.75f;
		if (t < 1f / d)
		{
			return n * t * t;
		}
		if (t < 2f / d)
		{
			t -= 1.5f / d;
			return n * t * t + 0.75f;
		}
		if (t < 2.5f / d)
		{
			t -= 2.25f / d;
			return n * t * t + 0.9375f;
		}
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}

	private static float lerp(float from, float to, float ratio)
	{
		return from + (to - from) * ratio;
	}

	private static Vector3 lerp(Vector3 from, Vector3 to, float ratio)
	{
		return new Vector3(lerp(from.x, to.x, ratio), lerp(from.y, to.y, ratio), lerp(from.z, to.z, ratio));
	}

	private static Color lerp(Color from, Color to, float ratio)
	{
		return new Color(lerp(from.r, to.r, ratio), lerp(from.g, to.g, ratio), lerp(from.b, to.b, ratio), lerp(from.a, to.a, ratio));
	}

	#endregion

	#region Value tweens

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr tween = push(gameObject, time);
		tween.apply = (float ratio) =>
		{
			if (tween.onUpdateFloat != null)
			{
				tween.onUpdateFloat(lerp(from, to, ratio));
			}
		};
		return tween;
	}

	public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
	{
		LTDescr tween = push(gameObject, time);
		tween.apply = (float ratio) =>
		{
			if (tween.onUpdateVector3 != null)
			{
				tween.onUpdateVector3(lerp(from, to, ratio));
			}
		};
		return tween;
	}

	public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
	{
		LTDescr tween = push(gameObject, time);
		tween.apply = (float ratio) =>
		{
			if (tween.onUpdateColor != null)
			{
				tween.onUpdateColor(lerp(from, to, ratio));
			}
		};
		return tween;
	}

	#endregion

	#region Transform tweens

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = push(gameObject, time);
		Transform trans = gameObject.transform;
		Vector3 from = Vector3.zero;
		tween.init = () => { from = trans.position; };
		tween.apply = (float ratio) => { trans.position = lerp(from, to, ratio); };
		return tween;
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = push(gameObject, time);
		Transform trans = gameObject.transform;
		Vector3 from = Vector3.zero;
		tween.init = () => { from = trans.localPosition; };
		tween.apply = (float ratio) => { trans.localPosition = lerp(from, to, ratio); };
		return tween;
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		LTDescr tween = push(gameObject, time);
		Transform trans = gameObject.transform;
		float from = 0f;
		tween.init = () => { from = trans.localPosition.x; };
		tween.apply = (float ratio) =>
		{
			Vector3 p = trans.localPosition;
			trans.localPosition = new Vector3(lerp(from, to, ratio), p.y, p.z);
		};
		return tween;
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		LTDescr tween = push(gameObject, time);
		Transform trans = gameObject.transform;
		float from = 0f;
		tween.init = () => { from = trans.localPosition.y; };
		tween.apply = (float ratio) =>
		{
			Vector3 p = trans.localPosition;
			trans.localPosition = new Vector3(p.x, lerp(from, to, ratio), p.z);
		};
		return tween;
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = push(gameObject, time);
		Transform trans = gameObject.transform;
		Vector3 from = Vector3.zero;
		tween.init = () => { from = trans.localScale; };
		tween.apply = (float ratio) => { trans.localScale = lerp(from, to, ratio); };
		return tween;
	}

	/// <summary>Turns the object's world Z angle to the given degrees, the short way round.</summary>
	public static LTDescr rotateZ(GameObject gameObject, float to, float time)
	{
		LTDescr tween = push(gameObject, time);
		Transform trans = gameObject.transform;
		float from = 0f;
		float end = to;
		tween.init = () =>
		{
			from = trans.rotation.eulerAngles.z;
			end = closestRot(from, to);
		};
		tween.apply = (float ratio) =>
		{
			Vector3 euler = trans.rotation.eulerAngles;
			trans.rotation = Quaternion.Euler(euler.x, euler.y, lerp(from, end, ratio));
		};
		return tween;
	}

	/// <summary>Turns the object by add degrees about an axis in its own space.</summary>
	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
	{
		LTDescr tween = push(gameObject, time);
		Transform trans = gameObject.transform;
		Quaternion start = Quaternion.identity;
		tween.init = () => { start = trans.localRotation; };
		tween.apply = (float ratio) => { trans.localRotation = start * Quaternion.AngleAxis(add * ratio, axis); };
		return tween;
	}

	private static float closestRot(float from, float to)
	{
		float diff = (to - from) % 360f;
		if (diff > 180f)
		{
			diff -= 360f;
		}
		else if (diff < -180f)
		{
			diff += 360f;
		}
		return from + diff;
	}

	#endregion

	#region Colour and alpha tweens

	/// <summary>
	/// Fades the SpriteRenderer of the object and those of its children (LeanTween's sprite alpha).
	/// </summary>
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		LTDescr tween = push(gameObject, time);
		List<SpriteRenderer> sprites = new List<SpriteRenderer>();
		float from = to;
		tween.init = () =>
		{
			collectSprites(gameObject.transform, sprites);
			if (sprites.Count > 0)
			{
				from = sprites[0].color.a;
			}
		};
		tween.apply = (float ratio) =>
		{
			float a = lerp(from, to, ratio);
			foreach (SpriteRenderer sprite in sprites)
			{
				if (sprite)
				{
					Color c = sprite.color;
					sprite.color = new Color(c.r, c.g, c.b, a);
				}
			}
		};
		return tween;
	}

	/// <summary>Tints the SpriteRenderer of the object and those of its children.</summary>
	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		LTDescr tween = push(gameObject, time);
		List<SpriteRenderer> sprites = new List<SpriteRenderer>();
		Color from = to;
		tween.init = () =>
		{
			collectSprites(gameObject.transform, sprites);
			if (sprites.Count > 0)
			{
				from = sprites[0].color;
			}
		};
		tween.apply = (float ratio) =>
		{
			Color c = lerp(from, to, ratio);
			foreach (SpriteRenderer sprite in sprites)
			{
				if (sprite)
				{
					sprite.color = c;
				}
			}
		};
		return tween;
	}

	/// <summary>Fades the UI Text on the rect transform and the Texts of its children.</summary>
	public static LTDescr textAlpha(RectTransform rectTransform, float to, float time)
	{
		LTDescr tween = push(rectTransform.gameObject, time);
		List<Text> texts = new List<Text>();
		float from = to;
		tween.init = () =>
		{
			collectTexts(rectTransform, texts);
			if (texts.Count > 0)
			{
				from = texts[0].color.a;
			}
		};
		tween.apply = (float ratio) =>
		{
			float a = lerp(from, to, ratio);
			foreach (Text text in texts)
			{
				if (text)
				{
					Color c = text.color;
					text.color = new Color(c.r, c.g, c.b, a);
				}
			}
		};
		return tween;
	}

	private static void collectSprites(Transform trans, List<SpriteRenderer> sprites)
	{
		SpriteRenderer sprite = trans.gameObject.GetComponent<SpriteRenderer>();
		if (sprite)
		{
			sprites.Add(sprite);
		}
		foreach (Transform child in trans)
		{
			collectSprites(child, sprites);
		}
	}

	private static void collectTexts(Transform trans, List<Text> texts)
	{
		Text text = trans.gameObject.GetComponent<Text>();
		if (text)
		{
			texts.Add(text);
		}
		foreach (Transform child in trans)
		{
			collectTexts(child, texts);
		}
	}

	#endregion

	#region Calls and cancelling

	/// <summary>Calls back after delayTime seconds; bound to LeanTween's own object.</summary>
	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return delayedCall(driverObject(), delayTime, callback);
	}

	/// <summary>Calls back after delayTime seconds unless the object is destroyed or cancelled first.</summary>
	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		LTDescr tween = push(gameObject, delayTime);
		tween.onComplete = callback;
		return tween;
	}

	/// <summary>
	/// Stops every tween bound to the object; with callOnComplete their complete callbacks run.
	/// </summary>
	public static void cancel(GameObject gameObject, bool callOnComplete = false)
	{
		if (object.ReferenceEquals(gameObject, null))
		{
			return;
		}
		foreach (LTDescr tween in _tweens.ToArray())
		{
			if (object.ReferenceEquals(tween.gameObject, gameObject) && !tween.removed)
			{
				remove(tween);
				if (callOnComplete && tween.onComplete != null)
				{
					tween.onComplete();
				}
			}
		}
	}

	#endregion
}
