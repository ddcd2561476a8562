/*
 * Stand-in for LeanTween's LTDescr (LeanTween tweening library): one running tween and the chained
 * setters the game calls (ease, delay, loops, destroy on complete, update and complete callbacks).
 * LeanTween's frame driver calls Step once a frame; the tween reads its start values when its
 * delay has run out, as LeanTween does.
 */
using System;
using UnityEngine;

public class LTDescr
{
	// What the tween is bound to: LeanTween.cancel(gameObject) finds it by this object, and the
	// tween is dropped without callbacks once the object is destroyed.
	internal GameObject gameObject;

	internal float time;
	internal float delay;
	internal float passed;
	internal float direction = 1f;
	internal bool started;
	internal bool removed;

	internal LeanTweenType easeType = LeanTweenType.linear;
	internal int loopCount;
	internal bool loopPingPong;
	internal bool destroyOnComplete;

	internal Action onComplete;
	internal Action<float> onUpdateFloat;
	internal Action<Vector3> onUpdateVector3;
	internal object onUpdateParam;
	internal Action<Color> onUpdateColor;

	// Set by the LeanTween factory: reads the start values, and applies an eased ratio (0..1,
	// beyond for the back curves) to the target.
	internal Action init;
	internal Action<float> apply;

	internal LTDescr(GameObject gameObject, float time)
	{
		this.gameObject = gameObject;
		this.time = time;
	}

	public LTDescr setEase(LeanTweenType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	/// <summary>
	/// Without ping-pong each loop restarts from the start value. Each leg of a ping-pong counts
	/// as one loop; -1 loops for ever.
	/// </summary>
	public LTDescr setLoopCount(int loopCount)
	{
		this.loopCount = loopCount;
		return this;
	}

	public LTDescr setLoopPingPong()
	{
		loopPingPong = true;
		if (loopCount == 0)
		{
			loopCount = -1;
		}
		return this;
	}

	public LTDescr setDestroyOnComplete(bool doesDestroy)
	{
		destroyOnComplete = doesDestroy;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		onUpdateFloat = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate(Action<Vector3> onUpdate, object onUpdateParam = null)
	{
		onUpdateVector3 = onUpdate;
		this.onUpdateParam = onUpdateParam;
		return this;
	}

	public LTDescr setOnUpdateColor(Action<Color> onUpdate)
	{
		onUpdateColor = onUpdate;
		return this;
	}

	/// <summary>
	/// Advances the tween by dt seconds. Returns true when it has run its last loop.
	/// </summary>
	internal bool Step(float dt)
	{
		if (!started)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return false;
			}
			dt = -delay;
			delay = 0f;
			started = true;
			if (init != null)
			{
				init();
			}
		}

		bool legDone;
		float ratio;
		if (time <= 0f)
		{
			passed = direction > 0f ? 0f : time;
			ratio = direction > 0f ? 1f : 0f;
			legDone = true;
		}
		else
		{
			passed += dt * direction;
			if (passed >= time)
			{
				passed = time;
			}
			else if (passed <= 0f)
			{
				passed = 0f;
			}
			ratio = passed / time;
			legDone = direction > 0f ? passed >= time : passed <= 0f;
		}

		if (apply != null)
		{
			apply(LeanTween.Ease(easeType, ratio));
		}

		if (!legDone)
		{
			return false;
		}
		if (loopCount == 0 || loopCount == 1)
		{
			return true;
		}
		if (loopCount > 1)
		{
			loopCount--;
		}
		if (loopPingPong)
		{
			direction = -direction;
		}
		else
		{
			passed = 0f;
		}
		return false;
	}
}
