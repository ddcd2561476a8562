/// <summary>
/// MPT_StrategysInterface is 6, the sum of MPT_Strategys (2) and MPT_Interface (4), and MPT_All is
/// 7.
/// </summary>
public enum MapPauseType
{
	MPT_None = 0,
	MPT_Actions,
	MPT_Strategys,
	MPT_Other,
	MPT_Interface,	
	MPT_StrategysInterface = 6,
	MPT_All = 7
}
