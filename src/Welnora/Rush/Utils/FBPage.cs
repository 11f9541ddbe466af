using UnityEngine;

namespace Welnora.Rush.Utils
{
    /// <summary>
    /// Opens a Facebook page in the browser or the Facebook app.
    /// </summary>
    public static class FBPage
    {
        private const string WelnoraPageId = "000000000000";

        public static void Open()
        {
            Open(WelnoraPageId);
        }

        public static void Open(string pageId)
        {
            Application.OpenURL("https://www.facebook.com/" + pageId);
        }
    }
}
