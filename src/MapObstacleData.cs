/// <summary>
/// Serializable obstacle record holding an upgrade id and an X, Y position.
/// </summary>
[System.Serializable]
public class MapObstacleData
{
    public string UpgradeId;
    public float X;
    public float Y;
}
