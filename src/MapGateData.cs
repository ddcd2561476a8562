/// <summary>
/// Serializable gate record holding level, requirements, type and position.
/// </summary>
[System.Serializable]
public class MapGateData
{
    public int LevelId;
    public int GateId;
    public int StarsNeeded;
    public int BadgesNeeded;
    public string Type;
    public float X;
    public float Y;
}
