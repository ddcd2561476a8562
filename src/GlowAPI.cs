using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class GlowAPI : MonoBehaviour {
	public class Touch
	{
		public readonly uint clientId;
		public readonly uint fingerId;
		public readonly Vector2 position;
		
		public Touch(uint clientId, uint fingerId, Vector2 position)
		{
			this.clientId = clientId;
			this.fingerId = fingerId;
			this.position = position;
		}
	}
	
	public class Client
	{
		public readonly string clientServiceId;
		
		public Client(string clientServiceId)
		{
			this.clientServiceId = clientServiceId;
		}
	}
	
	private const int GLOW_UNITY_SDK_API_VERSION_FIRST = 1;
	private const int GLOW_UNITY_SDK_API_VERSION_CLIENT_LIST = 2;
	private const int GLOW_UNITY_SDK_API_VERSION_MULTI_SCREEN = 3;
	private const int GLOW_UNITY_SDK_API_VERSION = 3;

#if UNITY_WEBGL
	private const string GLOW_UNITY_SDK_LIBRARY = "__Internal";
#else
	private const string GLOW_UNITY_SDK_LIBRARY = "GlowUnitySDK";
#endif
	
	// Returns the version of the SDK. GLOW_UNITY_SDK_API_VERSION_* == [1..99], see 
	// glow_sdk_get_version() in glow-sdk.h
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern int glow_unity_sdk_get_version();
	
	// Starts querying the game data. The return value is a context object that should be passed 
	// to glow_unity_sdk_get_* and glow_unity_sdk_end() below. The context object is thread 
	// specific, so you should only use it in the thread that called this function to create it.
	// Must be called on Unity's main thread.
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern IntPtr glow_unity_sdk_begin();
	
	// Returns the number of touches. Must be called after glow_unity_sdk_begin() and before
	// glow_unity_sdk_end().
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern int glow_unity_sdk_get_n_touches(IntPtr ctx);
	
	// Returns information for the Nth touch. Must be called after glow_unity_sdk_begin() and 
	// before glow_unity_sdk_end().
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern void glow_unity_sdk_get_touch(IntPtr ctx, int index, out uint clientId, out uint fingerId, out float positionX, out float positionY);
	
	// Returns the number of available clients in this game. Must be called after 
	// glow_unity_sdk_begin() and before glow_unity_sdk_end().
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern int glow_unity_sdk_get_n_clients(IntPtr ctx);

	// Returns the stable client ID of the Nth client. Must be called after glow_unity_sdk_begin() 
	// and before glow_unity_sdk_end(). The returned string, if nonempty, must be freed by calling 
	// glow_unity_sdk_free_string().
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern IntPtr glow_unity_sdk_get_client_id(IntPtr ctx, int index);
	
	// Returns the base URL of the client API; this is the same for all clients. Must be called after 
	// glow_unity_sdk_begin() and before glow_unity_sdk_end(). The returned string, if nonempty, 
	// must be freed by calling glow_unity_sdk_free_string().
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern IntPtr glow_unity_sdk_get_client_api_url(IntPtr ctx);
	
	// Frees a string returned by the functions above.
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern void glow_unity_sdk_free_string(IntPtr str);
	
	// Ends communication with the Glow game API. The context object becomes invalid after this function
	// is called and can't be used any further. 
	// Must be called on Unity's main thread.
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern void glow_unity_sdk_end(IntPtr ctx);

	// Configures which views are rendered on which client. glow_unity_sdk_set_multiscreen_mask 
	// is an 8-bit value that applies to all newly rendered views; the bits that are set define 
	// for which clients we want to compose those views.
	// This function is called by the library immediately after a view has been composed and as 
	// such only influences the next Unity view to be rendered.
	// Must be called on Unity's main thread
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern void glow_unity_sdk_set_multiscreen_mask(uint mask);
	
	// Returns the current rendering mask.
	// This is always 255 (all screens are visible) if g_multi_screen_support_available is false.
	[DllImport(GLOW_UNITY_SDK_LIBRARY)]
	private static extern uint glow_unity_sdk_get_multiscreen_mask();

	
	private bool available;
	private bool clientListAvailable;
	private bool multiScreenAvailable;
	
	private List<Touch> touches;
	private List<Client> clients;

	private string	clientName = string.Empty;
	private string	clientServiceId = string.Empty;

	private string clientAPIBaseURL;
	
	public bool Available {get { return available; }}
	public bool ClientListAvailable {get { return clientListAvailable; }}
	public bool MultiScreenAvailable {get { return multiScreenAvailable; }}
	
	// Returns GLOW_UNITY_SDK_API_VERSION.
	public int Version {get { return GLOW_UNITY_SDK_API_VERSION; }}
	
	// Returns the base client API URL that's shared between all clients. Refetch on every frame
	// since it might change.
	public string ClientAPIBaseURL {get { return clientAPIBaseURL; }}
	
	// Configures the set of clients that this process will render views for. By default 
	// (and if MultiScreenAvailable is false) all bits are set. When the client 
	// clips away a view it will not render it.
	// If this value is changed, it will affect the composition of the *next* view.
	public uint MultiscreenMask
	{
		get { return (multiScreenAvailable ? glow_unity_sdk_get_multiscreen_mask() : uint.MaxValue); }
		set {if(multiScreenAvailable) glow_unity_sdk_set_multiscreen_mask(value); }
	}
	
	// Note that this collection and its contents will be overwritten on every Update.
	public System.Collections.ObjectModel.ReadOnlyCollection<Touch> Touches
	{
		get {return touches.AsReadOnly();}
	}

	public string ClientName {get {return GetFirstClientName();}}
	
	public System.Collections.ObjectModel.ReadOnlyCollection<Client> Clients
	{
		get {return clients.AsReadOnly();}
	}
	
	#region MonoBehaviour
	#region Unity Events
    void Start()
	{
		available = false;
		clientListAvailable = false;
		
		touches = new List<Touch>();
		clients = new List<Client>();
		
		clientAPIBaseURL = string.Empty;
		
		try {
			int glowAPIVersion = glow_unity_sdk_get_version();
			Debug.LogFormat("Found Glow Unity SDK API version: {0}", glowAPIVersion);
			
			if(glowAPIVersion == GLOW_UNITY_SDK_API_VERSION)
			{
				available = true;
				clientListAvailable = true;
				multiScreenAvailable = true;
			}
			else if(glowAPIVersion == GLOW_UNITY_SDK_API_VERSION_CLIENT_LIST)
			{
				available = true;
				clientListAvailable = true;
				multiScreenAvailable = false;
			}
			else if(glowAPIVersion == GLOW_UNITY_SDK_API_VERSION_FIRST)
			{
				available = true;
				clientListAvailable = false;
				multiScreenAvailable = false;
			}
			else
			{
				Debug.LogWarningFormat("Glow Unity SDK API version mismatch: {0} (expected {1})", glowAPIVersion, GLOW_UNITY_SDK_API_VERSION);
				// Don't disable the SDK - hope that the minor version was bumped and that it's compatible
				available = true;
				clientListAvailable = true;
				multiScreenAvailable = true;
			}
			
			IntPtr ctx = IntPtr.Zero;
			try
			{
				ctx = glow_unity_sdk_begin();
				
				try
				{
					IntPtr apiUrl = glow_unity_sdk_get_client_api_url(ctx);
					clientAPIBaseURL = Marshal.PtrToStringAuto(apiUrl);
					if(!string.IsNullOrEmpty(clientAPIBaseURL))
						glow_unity_sdk_free_string(apiUrl);
				}
				catch(Exception)
				{
					// Shouldn't happen
				}
			}
			finally
			{
				glow_unity_sdk_end(ctx);
			}
		}
		catch(DllNotFoundException e)
        {
			Debug.LogWarningFormat("Could not find SDK library: {0}", e);
		}
	}
	
	void Update()
	{
		if(!Available)
			return;
		
		IntPtr ctx = IntPtr.Zero;
		try
		{
			ctx = glow_unity_sdk_begin();

			#region Touch Tracker
			List<Touch> newTouches = new List<Touch>();

			int nTouches = glow_unity_sdk_get_n_touches(ctx);

			for(int i = 0; i < nTouches; ++ i)
			{
				uint clientId;
				uint fingerId;
				float positionX;
				float positionY;

				glow_unity_sdk_get_touch(ctx, i, out clientId, out fingerId, out positionX, out positionY);
				newTouches.Add(new Touch(clientId, fingerId, new Vector2(positionX, positionY)));
			}
			
			touches = newTouches;
			#endregion	// Touch Tracker

			if(clientListAvailable)
			{
				List<Client> newClients = new List<Client>();

				nTouches = glow_unity_sdk_get_n_clients(ctx);
				for(int i = 0; i < nTouches; ++ i)
				{
					IntPtr clientIdPtr = glow_unity_sdk_get_client_id(ctx, i);
					string clientIdStr = Marshal.PtrToStringAuto( clientIdPtr );
					if(!string.IsNullOrEmpty(clientIdStr))
						glow_unity_sdk_free_string(clientIdPtr);
					newClients.Add(new Client(clientIdStr));

					if(i == 0  && clientServiceId != newClients[0].clientServiceId)
					{
						clientServiceId = newClients[0].clientServiceId;
						StartCoroutine(UpdateClientName());
					}
				}

				clients = newClients;
			}
		}
		finally
		{
			glow_unity_sdk_end(ctx);
		}
	}

	#region Client name
	IEnumerator UpdateClientName()
	{
		if (clientServiceId != string.Empty )
		{
			string url = "https://api.prod.hatch.live/client-api/1/public/profiles/" + clientServiceId;
			WWW qwe = new WWW(url);
			yield return qwe;
		
			if(string.IsNullOrEmpty(qwe.error))
			{
				Dictionary<string, object> dict = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(qwe.text );
				clientName = (string)dict["nickname"];
				if (!string.IsNullOrEmpty(clientName))
					Singleton<GameManager>.Instance.Settings.RenameUser(clientName);
			}
			qwe.Dispose();
		}
		yield return null;
	}
	string GetFirstClientName()
	{
		return clientName;
	}
	public static string CombineURL(string uri1, string uri2) {
		uri1 = uri1.TrimEnd(new[] {'/'});
		uri2 = uri2.TrimStart(new[] {'/'});
		return string.Format("{0}/{1}", uri1, uri2);
	}
	#endregion
	#endregion
	#endregion//MonoBehaviour
}
