/*
 * Where the inventory bag's open/close animation stands.
 */
public enum BagState
{
    Closed,
    Opening,
    Opened,
    Closing
}
