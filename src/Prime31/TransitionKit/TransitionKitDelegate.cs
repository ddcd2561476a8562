/*
 * Contract a transition provides to TransitionKit: a shader, a display mesh and texture, and a
 * coroutine that receives the TransitionKit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31.TransitionKit
{
	public interface TransitionKitDelegate
	{
		Shader shaderForTransition();
		Mesh meshForDisplay();
		Texture2D textureForDisplay();
		IEnumerator onScreenObscured( TransitionKit transitionKit );
	}
}
