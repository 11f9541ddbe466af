// Replacement for the Soomla core (namespace Soomla): its logging helper.
using UnityEngine;

namespace Soomla
{
    public static class SoomlaUtils
    {
        public static void LogDebug(string tag, string message)
        {
            Debug.Log("SOOMLA " + tag + ": " + message);
        }

        public static void LogError(string tag, string message)
        {
            Debug.LogError("SOOMLA " + tag + ": " + message);
        }
    }
}
