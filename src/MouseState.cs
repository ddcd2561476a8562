/// <summary>
/// Pointer states; Over is 0, so default(MouseState) is Over rather than Normal.
/// </summary>
public enum MouseState
{
	Over = 0,
	Normal = 1,
	Down = 2
}
