/*
 * Direction of a line blow (GetLineAction, GetTripleLineAction).
 */
public enum BlowLineType
{
    Horizontal,
    Vertical
}
