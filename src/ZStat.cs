/*
 * Collects key/value statistics for one level session and posts them as form fields to a stats
 * server. StartLevelSession clears any earlier data and seeds the platform and app fields.
 * SetSessionData then adds or overwrites keys, and PostSessionToServer sends everything in one
 * request. ZStat is not a MonoBehaviour, so the wait for the reply runs as a coroutine on the
 * GameManager. The outcome is reported through the event manager as either a success or a failure
 * event.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using Ionic.Zlib;
using Random = UnityEngine.Random;

public class ZStat
{
    /// <summary>
    /// Field name to value for the current session; a later SetSessionData with the same key
    /// replaces the earlier value.
    /// </summary>
    private Dictionary<string, string> _session; 

    private string _url = System.Environment.GetEnvironmentVariable("ZSTAT_URL") ?? "http://localhost:8765/stat/poststat.php?";

    public ZStat()
    {
        _session = new Dictionary<string, string>();
    }

    public void StartLevelSession()
    {
        // Clearing first keeps keys from a previous level out of the next post; call this before
        // SetSessionData or the seeded fields may overwrite values set earlier.
        _session.Clear();
        _session["platform"] = "Windows";
        _session["app"] = "Craftmatch";
    }

    public void SetSessionData (string key, string value)
    {
        _session[key] = value;
    }

    /// <summary>
    /// Copies the input to the output in 16 KB chunks until Read returns 0, so a stream of any
    /// length needs only the one buffer.
    /// </summary>
    public static void CopyTo(Stream input, Stream output)
    {
        byte[] buffer = new byte[16384];
        int bytesRead;

        while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, bytesRead);
        }
    }

    public void UploadSettingsToServer(WWWForm form)
    {
        // Starts a save of the game settings through the GameManager, with an empty completion
        // callback.
        Singleton<GameManager>.Instance.Settings.Save((bool success) =>
        {
        }, true, false);
    }
     
    public void PostSessionToServer()
    { 
        WWWForm form = new WWWForm();

        // Every session key becomes a form field, so an empty session posts only what
        // StartLevelSession seeded, or nothing if it was never called.
        foreach (var pair in _session)
        { 
            form.AddField(pair.Key, pair.Value);
        }

        UploadSettingsToServer(form);

        WWW request = new WWW(_url, form);
        // The coroutine is started on the GameManager because this class has no MonoBehaviour to
        // run it.
        Singleton<GameManager>.Instance.StartCoroutine(WaitForRequest(request));
    }

    private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        // A null error after the yield means the request finished; only then is the reply text
        // logged and the success event raised.
        if (www.error == null)
        {
            Debug.Log("Send statistic to server Ok! :" + www.text);
            EventData evd = new EventData("OnStatisticSendOk");
            Singleton<GameManager>.Instance.EventManager.CallOnStatisticSendOk(evd);
        }
        else
        {
            Debug.Log("Send statistic to server Error! :" + www.error);
            EventData evd = new EventData("OnStatisticSendFail");
            Singleton<GameManager>.Instance.EventManager.CallOnStatisticSendFail(evd);
        }
        www.Dispose();
    }
}
