/*
 * Groups a cursor's texture, mode and hotspot into one value.
 */
using UnityEngine;

public struct CursorData
{
	public Texture2D Texture;
	public CursorMode CursorMode;
	public Vector2 HotSpot;
}
