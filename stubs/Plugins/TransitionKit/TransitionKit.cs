/*
 * Stand-in for Prime31 TransitionKit (a full-screen renderer effect between scenes). Nothing is
 * drawn. The game uses only what is here: the class that a TransitionKitDelegate's
 * onScreenObscured coroutine receives (a MonoBehaviour it can run coroutines on) and the
 * onTransitionComplete event, raised when a transition has finished. No code here starts a
 * transition (the delegate interface lives in src/, which this project cannot see).
 */
using System;
using UnityEngine;

namespace Prime31.TransitionKit
{
	public class TransitionKit : MonoBehaviour
	{
		public static event Action onTransitionComplete;
	}
}
