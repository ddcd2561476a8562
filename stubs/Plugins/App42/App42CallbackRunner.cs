/*
 * Part of the App42 stand-in (App42 cloud SDK): a hidden "~App42" object, kept across scene loads
 * and made on first use, whose Update hands the stand-in services' answers to their callbacks on
 * the frame after the call, as a reply from the server would come in later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public class App42CallbackRunner : MonoBehaviour
	{
		private static App42CallbackRunner _runner;
		private static readonly Queue<Action> _pending = new Queue<Action>();

		internal static void Post(Action answer)
		{
			if (!_runner)
			{
				GameObject go = new GameObject("~App42");
				DontDestroyOnLoad(go);
				_runner = go.AddComponent<App42CallbackRunner>();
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
					Debug.LogError("App42 callback failed: " + e);
				}
			}
		}
	}
}
