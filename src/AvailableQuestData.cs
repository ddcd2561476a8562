/*
 * Saved state of a quest not yet offered: its id and whether it is still locked.
 */
using System;

[Serializable]
public class AvailableQuestData
{
    public string Id;
    public bool Locked;
}
