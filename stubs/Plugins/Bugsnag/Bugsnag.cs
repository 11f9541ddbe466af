// Stand-in for the Bugsnag crash-report notifier (service): reports are written to the log.
using System;
using UnityEngine;

public class Bugsnag : MonoBehaviour
{
    public static void Notify(Exception exception)
    {
        Debug.LogError("Bugsnag: " + exception);
    }

    public static void Notify(Exception exception, string context)
    {
        Debug.LogError("Bugsnag (" + context + "): " + exception);
    }
}
