/*
 * Part of the social network stand-in (a sign-in service with friends and app requests, in place
 * of the social network's SDK): a hidden "~Social" object, kept across scene loads and made on
 * first use, whose Update hands answers to their callbacks on the frame after the call, as the
 * network's login dialog would answer later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Social
{
	public class SocialCallbackRunner : MonoBehaviour
	{
		private static SocialCallbackRunner _runner;
		private static readonly Queue<Action> _pending = new Queue<Action>();

		internal static void Post(Action answer)
		{
			if (!_runner)
			{
				GameObject go = new GameObject("~Social");
				DontDestroyOnLoad(go);
				_runner = go.AddComponent<SocialCallbackRunner>();
			}
			_pending.Enqueue(answer);
		}

		void Update()
		{
			if (_runner != this)
			{
				return;
			}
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
					Debug.LogError("Social callback failed: " + e);
				}
			}
		}
	}
}
