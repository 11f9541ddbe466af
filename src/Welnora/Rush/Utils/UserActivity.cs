using System.Collections;
using System.IO;
using UnityEngine;

namespace Welnora.Rush.Utils
{
    /// <summary>
    /// Shares a screenshot of the game with a message through the device's share sheet.
    /// </summary>
    public class UserActivity : MonoBehaviour
    {
        private const string ScreenshotFileName = "screenshot.png";

        private static UserActivity _instance;

        /// <summary>
        /// Created on first use and kept across scene loads.
        /// </summary>
        public static UserActivity Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject userActivityObject = new GameObject("UserActivity");
                    DontDestroyOnLoad(userActivityObject);
                    _instance = userActivityObject.AddComponent<UserActivity>();
                }
                return _instance;
            }
        }

        public void ShareScreenshot(string message, string url)
        {
            StartCoroutine(ShareScreenshotCo(message, url));
        }

        private IEnumerator ShareScreenshotCo(string message, string url)
        {
            // The frame is captured once drawn; the file is written by the next frame.
            yield return new WaitForEndOfFrame();
            Application.CaptureScreenshot(ScreenshotFileName);
            yield return null;

            NativeShare.Share(message, Path.Combine(Application.persistentDataPath, ScreenshotFileName), url);
        }
    }
}
