/*
 * Counts finished play sessions in PlayerPrefs and shows a native two-button rating dialog once
 * the count reaches MaxGameplayCount, which defaults to 3. Start loads the saved flag and count,
 * and IncrementGameplayCount is called once per session. Choosing the rate button opens the store
 * page.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Core.Utils;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Utils;

namespace Welnora.Rush.Managers
{
    public class RateUsManager : MonoBehaviour
    {
        private const string IsShownRateUsDialog = "IsShownRateUs";
		private const string RateUsGameplayCountToken = "RateUsGameplayCount";

        private int _gameplayCount;

        private bool _isEnabled = true;
        private int _maxGameplayCount = 3;

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
            }
        }

        public int MaxGameplayCount
        {
            get
            {
                return _maxGameplayCount;
            }
            set
            {
                _maxGameplayCount = value;
            }
        }

        public bool IsShown { get; private set; }
        
        public static RateUsManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }
        
        private void Start()
        {
            // The count is loaded only while the prompt has not been shown. Otherwise it stays 0,
            // which makes no difference because IsShown blocks increments.
            IsShown = PlayerPrefs.GetInt(IsShownRateUsDialog, 0) > 0;
            
            if (!IsShown)
            {
                _gameplayCount = PlayerPrefs.GetInt(RateUsGameplayCountToken,  0);
            }
        }

        public void IncrementGameplayCount(bool isInterstitialTurnToShow)
        {
            if (!IsShown && _isEnabled)
            {
                // A session on which an interstitial is due never brings the count to the limit.
                // With a limit of 3 and a count of 2, the increment is skipped. The next session
                // without an interstitial raises the count to 3 and shows the prompt.
                if (isInterstitialTurnToShow && _gameplayCount + 1 >= MaxGameplayCount)
                {
                    return;
                }
                _gameplayCount++;

                // Saved on each increment, so the count survives app restarts.
                PlayerPrefs.SetInt(RateUsGameplayCountToken, _gameplayCount);
                
                if (_gameplayCount >= MaxGameplayCount)
                {
                    // The flag is saved and set before the popup opens, so the prompt is not shown
                    // again even if the player dismisses it or the popup fails.
                    PlayerPrefs.SetInt(IsShownRateUsDialog, 1);
                    IsShown = true;
                    ShowPopup();
                }
            }
        }

        private void ShowPopup()
        {
            // An exception from analytics or the dialog is reported to Bugsnag and not thrown.
            // IsShown is already true, so the prompt is not retried.
            try
            {
                RushAnalytics.Instance.TrackRateUsShow();

                string title = LanguageTexts.Common.CommonRateTitle;
                string message = LanguageTexts.Common.RateMessage;
                string[] buttons = new string[] { LanguageTexts.Common.CommonRateNow, LanguageTexts.Common.CommonRateNoThanks };
                NativeDialogs.Instance.ShowMessageBox(title, message, buttons, false, RatePopupCallback);
            }
            catch (Exception e)
            {
                Bugsnag.Notify(e, "Something is wrong with RateUs popup.");
            }
        }
        
        private void RatePopupCallback(string result)
        {
            // The returned button label is compared with the localised rate-now text to decide
            // whether the player chose to rate.
            bool isRated = result == LanguageTexts.Common.CommonRateNow;
            RushAnalytics.Instance.TrackRateUs(isRated);
            
            if (isRated)
            {
                IsShown = true;
                OpenRateUsPage();
            }
        }

        public void OpenRateUsPage()
        {
            // The store URI is opened through Application.OpenURL.
            string uri = string.Empty;
            uri = "market://details?id=com.example.versusrun";

            Application.OpenURL(uri);
        }
    }
}
