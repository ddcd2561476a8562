/// <summary>
/// The axis of a drag and its direction along that axis; DragType says which axis is meant.
/// </summary>
public enum DragDirection
{
	DD_None = 0,
	DD_Forward, // up or left
	DD_Back, //down or right,
}
public enum DragType
{
	DT_None = 0,
	DT_Vertical,
	DT_Horizontal
}
