/*
 * Stand-in for App42's App42CallBack (App42 cloud SDK, com.shephertz.app42.paas.sdk.csharp): the
 * answer of a service call. The stand-in services answer on the next frame of the engine's loop
 * with OnSuccess(response) or OnException(App42Exception).
 */
using System;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack
	{
		void OnSuccess(object response);
		void OnException(Exception e);
	}
}
