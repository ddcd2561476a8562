/*
 * Declares the single delegate type that every EventManager event uses, and EventData, a
 * string-keyed bag created holding its event id under EventId; Log writes that id plus the other
 * entries as key:value pairs to the Unity console.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventController : MonoBehaviour
{
    public delegate void MethodContainer(EventData ob = null);

    void Awake()
    {
    }
}

public class EventData
{
    public Dictionary<string, object> Data;
    private string EventIdKey = "EventId";

    public EventData(string eventId)
    {
        Data = new Dictionary<string, object>();
        Data[EventIdKey] = eventId;
    }

    public void Log()
    {
        string msg = "Event: " + Data[EventIdKey] + "(";
        int i = 0;
        foreach (KeyValuePair<string, object> entry in Data)
        {
            i++;
            if (entry.Key != EventIdKey)
            {
                msg += entry.Key + ":" + entry.Value;
                if (i < Data.Count)
                {
                    msg += " ";
                }
            }
        }
        msg += ")";

        Debug.Log(msg);
    }
}
