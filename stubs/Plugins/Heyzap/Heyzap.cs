// Stand-in for the Heyzap ads SDK (service): ads are always available once fetched; showing one reports to the display listener as a network would.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public static void Start(string publisherId, int options)
        {
            Debug.Log("Heyzap: started with publisher id " + publisherId);
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        private static AdDisplayListener _listener;
        private static bool _isFetched;

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            _listener = listener;
        }

        public static void Fetch()
        {
            _isFetched = true;
            Report("available");
        }

        private static void Report(string state)
        {
            if (_listener != null)
            {
                _listener(state, "default");
            }
        }

        public static bool IsAvailable()
        {
            return _isFetched;
        }

        public static void Show()
        {
            Debug.Log("Heyzap: interstitial ad " + (_isFetched ? "shown" : "not fetched"));
            if (!_isFetched)
            {
                Report("failed");
                return;
            }
            Report("show");
            Report("hide");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        private static AdDisplayListener _listener;
        private static bool _isFetched;

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            _listener = listener;
        }

        public static void Fetch()
        {
            _isFetched = true;
            Report("available");
        }

        private static void Report(string state)
        {
            if (_listener != null)
            {
                _listener(state, "default");
            }
        }

        public static bool IsAvailable()
        {
            return _isFetched;
        }

        /// <summary>
        /// The video is watched to the end: "show", "incentivized_result_complete", "hide".
        /// </summary>
        public static void Show()
        {
            Debug.Log("Heyzap: incentivized ad " + (_isFetched ? "shown" : "not fetched"));
            if (!_isFetched)
            {
                Report("failed");
                return;
            }
            Report("show");
            Report("incentivized_result_complete");
            Report("hide");
        }
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        private static AdDisplayListener _listener;

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            _listener = listener;
        }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            Debug.Log("Heyzap: banner shown at " + options.Position);
            if (_listener != null)
            {
                _listener("loaded", "default");
            }
        }

        public static void Hide()
        {
            Debug.Log("Heyzap: banner hidden");
        }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";

        public string Position = POSITION_BOTTOM;
    }
}
