using System;

namespace Welnora.Rush.Utils
{
    /// <summary>
    /// Tells whether the store has a newer version; TrackUrl is the game's store page.
    /// </summary>
    public class UpdateChecker
    {
        public event Action<bool> CheckCompleteEvent = isUpdateAvailable => { };

        public string TrackUrl
        {
            get { return "market://details?id=com.example.versusrun"; }
        }
    }
}
