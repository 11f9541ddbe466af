// Stand-in for the device's native share sheet: the shared message, image and link are logged.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string message, string imagePath, string url)
    {
        Debug.Log("NativeShare: \"" + message + "\" image: " + imagePath + " link: " + url);
    }
}
