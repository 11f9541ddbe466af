/*
 * Drives Heyzap interstitial, incentivized and bottom-banner ads from one persistent instance.
 * Awake keeps the first AdsManager alive across scenes and registers the interstitial and
 * incentivized display listeners once. HeyzapAds.Start is called from Init and again whenever the
 * app resumes. Callers bump a gameplay counter each round and ask GetAdTypeToShow which ad, if
 * any, is due. Every show attempt resets that counter, and each request made while an ad is
 * unavailable counts as a failure; three failures force a refetch. SDK state strings arrive
 * through the listeners and are raised as AdVisibilityChangeEvent and IncentivizedAdCloseEvent,
 * while a PlayerPrefs flag blocks banners and the interstitial slot once no-ads is bought.
 */
using System;
using System.Collections;
using DG.Tweening;
using Heyzap;
using Welnora.Rush.Utils;
using UnityEngine;

namespace Welnora.Rush.Managers
{
    public class AdsManager : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Publisher identifier passed to each HeyzapAds.Start call in this class.
        /// </summary>
        private const string HeyzapPublisherID = "YOUR_HEYZAP_PUBLISHER_ID";
        /// <summary>
        /// PlayerPrefs key for the no-ads purchase; only the stored string "true" counts as bought.
        /// </summary>
        public const string NoAdsPlayerPrefsToken = "NoAds";

        private AdType _nextAdTypeToShow = AdType.None;
        private AdType _lastShownAdType = AdType.None;
        bool bannerShowed = false;
        /// <summary>
        /// Rounds since the last ad attempt; it goes back to 0 on any Show call, on the wrap in
        /// IncreaseGameplayCount, or when GetAdTypeToShow skips the slot for a no-ads purchase.
        /// </summary>
        private int _gameplayCount;
        /// <summary>
        /// Consecutive requests for that ad kind made while none was available; reaching 3 makes
        /// IncreaseGameplayCount refetch and zero the tally.
        /// </summary>
        private int _interstitialFailedCount;
        private int _incentivizedFailedCount;

        /// <summary>
        /// Set by the banner listener on "loaded" and cleared by HideBanner; CheckBanner asks for a
        /// banner again while it is false.
        /// </summary>
        private bool _bannerIsLoaded;
        /// <summary>
        /// Stays false until the first IncreaseGameplayCount, so ShowBanner does nothing before a
        /// round has been counted.
        /// </summary>
        private bool _bannerEnabled;

        /// <summary>
        /// Both events start with empty handlers, so the listeners can raise them with no
        /// subscribers and without a null check.
        /// </summary>
        public event Action<string> IncentivizedAdCloseEvent = s => { };
        public event Action<bool> AdVisibilityChangeEvent = isVisible => { };
        #endregion

        #region Properties
        public static AdsManager Instance { get; private set; }

        #endregion

        #region Init

        void OnEnabled()
        {
            HeyzapAds.Start(HeyzapPublisherID, 0);
            HZIncentivizedAd.Fetch();
        }
        /// <summary>
        /// True once OnNoAdsPurchased has saved the token.
        /// </summary>
        public bool IsNoAdsPurchased
        {
            get
            {
                // A missing key yields "false", so a fresh install reads as not purchased.
                return PlayerPrefs.GetString(NoAdsPlayerPrefsToken, "false") == "true";
            }
        }



        public void Init()
        {
            HeyzapAds.Start(HeyzapPublisherID, 0);
        }

        void Start()
        {
            HZIncentivizedAd.Fetch();
        }

        public void OnNoAdsPurchased()
        {
            // The token is stored as the string "true", which IsNoAdsPurchased reads back.
            PlayerPrefs.SetString(NoAdsPlayerPrefsToken, "true");
            // Hides any current banner; from then on the IsNoAdsPurchased check stops ShowBanner
            // from showing another.
            HZBannerAd.Hide();
        }

        private void Awake()
        {
            // The first instance becomes the singleton, survives scene loads and registers the SDK
            // listeners. Any later copy destroys its own GameObject before reaching InitListeners.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                InitListeners();
            }
            else
            {
                Destroy(gameObject);
            }
        }
        #endregion


        #region Public methods
        public void IncreaseGameplayCount()
        {
            _bannerEnabled = true;
            _gameplayCount++;

            // Wraps after the interstitial slot. With RewardedVideoFrequency 3 the count runs 1,
            // 2, 3 (incentivized), 4 (interstitial), and the next call takes it to 5, which is
            // reset to 0.
            if (_gameplayCount > GameSettings.RewardedVideoFrequency + 1)
            {
                _gameplayCount = 0;
            }

            // Three failed interstitial requests force a fresh fetch and restart the tally.
            if (_interstitialFailedCount >= 3)
            {
                HZInterstitialAd.Fetch();
                _interstitialFailedCount = 0;
            }

            if (_incentivizedFailedCount >= 3)
            {
                HZIncentivizedAd.Fetch();
                _incentivizedFailedCount = 0;
                // Only the incentivized refetch also retries the banner.
                ShowBanner();
            }
        }

        /// <summary>
        /// Counts a failed incentivized attempt when nothing is available and clears the tally when
        /// an ad is ready. Merely checking can therefore lead to the refetch in
        /// IncreaseGameplayCount.
        /// </summary>
        public bool CheckIncentivizedAvailability()
        {
            bool canShow = HZIncentivizedAd.IsAvailable();
            if (canShow) { _incentivizedFailedCount = 0; return true; }
            else _incentivizedFailedCount++;
            return false;
        }

        public void HideBanner()
        {

            // Cleared first so that a later CheckBanner requests the banner again.
            _bannerIsLoaded = false;
            HZBannerAd.Hide();
        }

        void OnApplicationPause(bool pause)
        {
            // Restarts the SDK each time the app returns from the background; pausing does
            // nothing.
            if (!pause)
            {
                HeyzapAds.Start(HeyzapPublisherID, 0);
            }
            else
            {
            }
        }

        #region Show ads
        public void ShowIncentivizedAd(float delaySeconds)
        {
            // The delay runs as a coroutine on this component, which then calls the immediate
            // overload.
            StartCoroutine(ShowIncentivizedAdCo(delaySeconds));
        }

        private IEnumerator ShowIncentivizedAdCo(float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            ShowIncentivizedAd();
        }

        public void ShowIncentivizedAd()
        {
            // Reset before the availability check, so the rotation restarts even when no ad could
            // be shown.
            _gameplayCount = 0;
            if (HZIncentivizedAd.IsAvailable())
            {

                HZIncentivizedAd.Show();
                _incentivizedFailedCount = 0;

            }
            else
            {
                _incentivizedFailedCount++;
            }
        }

        #region Public - Interstitial Ad
        public void ShowInterstitialAd(float delaySeconds)
        {
            StartCoroutine(ShowInterstitialAdCo(delaySeconds));
        }

        private IEnumerator ShowInterstitialAdCo(float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            ShowInterstitialAd();
        }
        public void ShowInterstitialAd()
        {
            _gameplayCount = 0;

            if (HZInterstitialAd.IsAvailable())
            {
                HZInterstitialAd.Show();
                _interstitialFailedCount = 0;

            }
            else
            {
                _interstitialFailedCount++;
            }
        }

        public void ShowBanner()
        {


            if (_bannerEnabled && !IsNoAdsPurchased)
            {
                if (PlayerPrefsUtils.GetTotalGameplaysCount() > 2)
                {
                    // Passes unless the device is small-screen and the slow-device banner switch
                    // is on; only that combination goes without banners.
                    if (!MainLevelProvider.IsSmallScreenDevice() || (MainLevelProvider.IsSmallScreenDevice() && !GameSettings.IsBannersAdsDisabledForSlowDevices))
                    {
                        HZBannerAd.ShowWithOptions(new Heyzap.HZBannerShowOptions
                        {
                            Position = HZBannerShowOptions.POSITION_BOTTOM
                        });


                        bannerShowed = true;
                        // Only the "loaded" state has an effect: it marks the banner as loaded so
                        // CheckBanner stops requesting it again.
                        HZBannerAd.AdDisplayListener listener = delegate (string adState, string adTag)
                        {
                            if (adState == "loaded")
                            {
                                _bannerIsLoaded = true;
                            }
                            if (adState == "error")
                            {
                            }
                            if (adState == "click")
                            {
                            }

                        };
                        HZBannerAd.SetDisplayListener(listener);
                    }
                }
            }
        }

        public void CheckBanner()
        {
            if (!_bannerIsLoaded)
                ShowBanner();
        }
        #endregion

        #endregion
        #endregion


        #region Ads - Init/setters/getters/handlers
        private void InitListeners()
        {
            HZInterstitialAd.SetDisplayListener((state, tag) => InterstitialAdDisplayListener(state, tag));
            HZIncentivizedAd.SetDisplayListener((state, tag) => IncentivizedAdDisplayListener(state, tag));
        }


        public bool IsIncentivizedAdShowTime()
        {
            // The && short-circuits, so availability and its failure tally are only checked when
            // an incentivized ad is due.
            return GetAdTypeToShow() == AdType.Incentivized && CheckIncentivizedAvailability();
        }

        public AdType GetAdTypeToShow()
        {
            // With RewardedVideoFrequency 3, a count of 3 gives Incentivized, 4 gives Interstitial
            // and any other value gives None.
            var result = AdType.None;

            if (_gameplayCount == GameSettings.RewardedVideoFrequency)
            {
                result = AdType.Incentivized;
            }
            else if (_gameplayCount == GameSettings.RewardedVideoFrequency + 1)
            {
                // With no-ads bought the interstitial slot is skipped, and the count is restarted
                // here because no Show call will reset it.
                if (IsNoAdsPurchased)
                {
                    result = AdType.None;
                    _gameplayCount = 0;
                }
                else
                    result = AdType.Interstitial;
            }
            return result;
        }

        private void BannerAdDisplayListener(string adState, string adTag)
        {
            if (adState == "loaded")
            {
            }
            if (adState == "error")
            {
            }
            if (adState == "click")
            {
            }
        }

        /// <summary>
        /// Turns "show" and "hide" into visibility events. A fetch follows both "hide" and "failed"
        /// so that the next interstitial starts loading, and all other states are ignored.
        /// </summary>
        private void InterstitialAdDisplayListener(string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
                AdVisibilityChangeEvent(true);

            }
            if (adState.Equals("hide"))
            {
                AdVisibilityChangeEvent(false);
                HZInterstitialAd.Fetch();

            }
            if (adState.Equals("click"))
            {

            }
            if (adState.Equals("failed"))
            {
                HZInterstitialAd.Fetch();



            }
            if (adState.Equals("available"))
            {


            }
            if (adState.Equals("fetch_failed"))
            {

            }
            if (adState.Equals("audio_starting"))
            {

            }
            if (adState.Equals("audio_finished"))
            {

            }
        }

        /// <summary>
        /// Music is muted while the ad is on screen and restored on "hide". "failed" and both
        /// result states pass their state string to IncentivizedAdCloseEvent, so subscribers can
        /// tell a completed view from an incomplete or failed one.
        /// </summary>
        private void IncentivizedAdDisplayListener(string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
                AdVisibilityChangeEvent(true);
                AudioPlayer.Instance.TemporaryMuteMusic();

            }
            if (adState.Equals("hide"))
            {
                AdVisibilityChangeEvent(false);
                AudioPlayer.Instance.ResetTemporaryMute();

            }
            if (adState.Equals("click"))
            {

            }
            if (adState.Equals("failed"))
            {
                IncentivizedAdCloseEvent(adState);

            }
            if (adState.Equals("available"))
            {

            }
            if (adState.Equals("fetch_failed"))
            {

            }
            if (adState.Equals("incentivized_result_complete"))
            {
                IncentivizedAdCloseEvent(adState);
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                IncentivizedAdCloseEvent(adState);
            }
        }

        #endregion
    }
}
