/*
 * Shared by the service stand-ins (App42, the social network): a hidden "~Services" object, kept
 * across scene loads and made on first use, whose Update hands the services' answers to their
 * callbacks on the frame after the call, as a reply from a server would come in later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class CallbackRunner : MonoBehaviour
{
	private static CallbackRunner _runner;
	private static readonly Queue<Action> _pending = new Queue<Action>();

	internal static void Post(Action answer)
	{
		if (!_runner)
		{
			GameObject go = new GameObject("~Services");
			DontDestroyOnLoad(go);
			_runner = go.AddComponent<CallbackRunner>();
		}
		_pending.Enqueue(answer);
	}

	void Update()
	{
		if (_runner != this)
		{
			return;
		}
		// Answers posted by these callbacks wait for the next frame.
		int count = _pending.Count;
		for (int i = 0; i < count; i++)
		{
			Action answer = _pending.Dequeue();
			try
			{
				answer();
			}
			catch (Exception e)
			{
				Debug.LogError("Service callback failed: " + e);
			}
		}
	}
}
