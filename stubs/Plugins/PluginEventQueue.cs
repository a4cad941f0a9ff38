/*
 * Stand-in helper, part of no SDK: the store answers of the billing stand-ins (GoogleIAB, AmazonIAP)
 * are queued here and raised on a later engine frame, as the real plug-ins raise their events when
 * the Java side answers. A hidden script on a DontDestroyOnLoad GameObject delivers in its Update
 * every answer queued before that frame. Host.Reset destroys the object and with it what is pending;
 * the next call creates it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class PluginEventQueue : MonoBehaviour
{
    static PluginEventQueue s_Instance;
    readonly List<Action> m_Pending = new List<Action>();

    internal static void Post(Action answer)
    {
        if (!s_Instance)
        {
            GameObject go = new GameObject("PluginEventQueue (stand-in)");
            DontDestroyOnLoad(go);
            s_Instance = go.AddComponent<PluginEventQueue>();
        }
        s_Instance.m_Pending.Add(answer);
    }

    void Update()
    {
        Action[] due = m_Pending.ToArray();
        m_Pending.Clear();
        foreach (Action answer in due)
        {
            try
            {
                answer();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
