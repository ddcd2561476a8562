/*
 * Stand-in for App42's App42Exception (App42 cloud SDK, com.shephertz.app42.paas.sdk.csharp): a
 * failed service call. The app error codes the stand-in gives: 3001 board already exists, 3002 no
 * such board, 3010 no score yet (for that user, or for anyone asked for).
 */
using System;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public class App42Exception : Exception
	{
		private readonly int _httpErrorCode;
		private readonly int _appErrorCode;

		public App42Exception(string message, int httpErrorCode, int appErrorCode)
			: base(message)
		{
			_httpErrorCode = httpErrorCode;
			_appErrorCode = appErrorCode;
		}

		public int GetAppErrorCode()
		{
			return _appErrorCode;
		}

		public override string ToString()
		{
			return "App42Exception (http " + _httpErrorCode + ", app " + _appErrorCode + "): " + Message;
		}
	}
}
