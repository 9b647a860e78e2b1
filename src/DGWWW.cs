using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Posts forms to the game's servers. The callback gets the finished request, whose error is set when it
/// failed, or null when the timeout passes first.
/// </summary>
public class DGWWW : DGSingleton<DGWWW>
{
    public void POST(string url, WWWForm form, Action<WWW> callback, float timeout = 30.0f)
    {
        StartCoroutine(_post(url, form, callback, timeout));
    }

    IEnumerator _post(string url, WWWForm form, Action<WWW> callback, float timeout)
    {
        WWW www = new WWW(url, form);
        float elapsed = 0.0f;

        while (!www.isDone)
        {
            if (elapsed >= timeout)
            {
                callback(null);
                yield break;
            }
            elapsed += Time.deltaTime;
            yield return null;
        }

        callback(www);
    }
}
