// Stand-in for the Heyzap ads SDK (service): ads are always available once fetched; showing one reports to the display listener as a network would.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public static void Start(string publisherId, int options)
        {
            Debug.Log("Heyzap: started with publisher id " + publisherId);
            // The network fetches interstitials by itself once started.
            HZInterstitialAd.Fetch();
        }
    }

    public delegate void AdDisplayListener(string state, string tag);

    /// <summary>
    /// One ad kind: available once fetched; showing it reports its states to the display listener.
    /// </summary>
    internal class AdUnit
    {
        private readonly string _name;
        private readonly string[] _shownStates;
        private AdDisplayListener _listener;
        private bool _isFetched;

        public AdUnit(string name, params string[] shownStates)
        {
            _name = name;
            _shownStates = shownStates;
        }

        public void SetDisplayListener(AdDisplayListener listener)
        {
            _listener = listener;
        }

        public void Fetch()
        {
            _isFetched = true;
            Report("available");
        }

        public bool IsAvailable()
        {
            return _isFetched;
        }

        public void Show()
        {
            Debug.Log("Heyzap: " + _name + " ad " + (_isFetched ? "shown" : "not fetched"));
            foreach (string state in _isFetched ? _shownStates : new[] { "failed" })
            {
                Report(state);
            }
        }

        private void Report(string state)
        {
            if (_listener != null)
            {
                _listener(state, "default");
            }
        }
    }

    public static class HZInterstitialAd
    {
        private static readonly AdUnit Unit = new AdUnit("interstitial", "show", "hide");

        public static void SetDisplayListener(AdDisplayListener listener) { Unit.SetDisplayListener(listener); }
        public static void Fetch() { Unit.Fetch(); }
        public static bool IsAvailable() { return Unit.IsAvailable(); }
        public static void Show() { Unit.Show(); }
    }

    /// <summary>
    /// The video is watched to the end: "show", "incentivized_result_complete", "hide".
    /// </summary>
    public static class HZIncentivizedAd
    {
        private static readonly AdUnit Unit = new AdUnit("incentivized", "show", "incentivized_result_complete", "hide");

        public static void SetDisplayListener(AdDisplayListener listener) { Unit.SetDisplayListener(listener); }
        public static void Fetch() { Unit.Fetch(); }
        public static bool IsAvailable() { return Unit.IsAvailable(); }
        public static void Show() { Unit.Show(); }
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
            // The banner loads after the call returns, so the listener set just after it hears of it.
            DG.Tweening.DOVirtual.DelayedCall(0f, () =>
            {
                if (_listener != null)
                {
                    _listener("loaded", "default");
                }
            });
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
