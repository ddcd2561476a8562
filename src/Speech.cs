/// <summary>
/// One dialogue line: text, speaker, side, portrait, bubble size, place, and quest and reward
/// strings. All fields are strings except place.
/// </summary>
public struct Speech
{
    public string text;
    public string bubbleSize;
    public string add;
    public string speaker;
    public string side;
    public string portrait;
    public int place;
    public string quest;
    public string reward;
}
