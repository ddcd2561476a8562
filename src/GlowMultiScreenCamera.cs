/*
 * Restricts this camera's render to one Glow client by setting the mask before rendering and
 * restoring all bits afterwards.
 */
using UnityEngine;

public class GlowMultiScreenCamera : MonoBehaviour
{
	public int ClientID = 0;
	private GlowAPI mGlowAPI;

	void Start ()
	{
		mGlowAPI = FindObjectOfType<GlowAPI>();
	}
	
	void OnPreRender()
	{
		// For example, ClientID 2 gives mask 4.
		mGlowAPI.MultiscreenMask = (1u << ClientID);
	}
	
	void OnPostRender()
	{
		mGlowAPI.MultiscreenMask = uint.MaxValue;
	}
}
