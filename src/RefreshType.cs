/// <summary>
/// Kind of refresh passed to IBoardStrategy.OnMatch with the last cell and the affected cells.
/// </summary>
public enum RefreshType
{
	RT_None = 0,
	RT_Normal,
	RT_Humman
}
