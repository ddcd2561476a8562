/*
 * One dialogue from Resources/Data/dialogs: its id and its speeches in order.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DialogsData
{
    public string Id;
    public List<Speech> Speeches = new List<Speech>();
}
