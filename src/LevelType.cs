/// <summary>
/// Level kinds, numbered implicitly, so Normal is 0 and is the default.
/// </summary>
public enum LevelType
{
    Normal,
    Challenge,
    Cave
}
