using System;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Core.Utils;
using Welnora.Rush.Managers;

namespace Welnora.UI
{
    /// <summary>
    /// The end-of-run panel: score, best score and new-highscore mark, the free space that replays,
    /// the home, skins, share, rate and leaderboard buttons, and the rewarded-video offer.
    /// </summary>
    public class LevelEndPopup : Popup
    {
        private const string VideoCompleteState = "incentivized_result_complete";

        private GameObject _watchAd;
        private Button _btnWatchAd;
        private Text _txtWatchAd;
        private Text _txtScore;
        private Text _txtBestLabel;
        private Text _txtBestScore;
        private Text _txtTapToReplay;
        private GameObject _newHighscore;
        private Text _txtNewHighscore;

        public event Action FreeSpaceClickEvent = delegate { };
        /// <summary>
        /// Raised by the home button.
        /// </summary>
        public event Action BtnHomeClickEvent = delegate { };
        public event Action BtnSkinsClickEvent = delegate { };
        public event Action BtnShareClickEvent = delegate { };
        public event Action BtnRateClickEvent = delegate { };
        public event Action BtnLeaderboardClickEvent = delegate { };
        /// <summary>
        /// Raised with the ad state once a rewarded video has been watched to the end.
        /// </summary>
        public event Action<string> RewardVideoWatchedEvent = delegate { };

        public void Init()
        {
            _watchAd = Util.GetChild(gameObject, "Buttons/BtnWatchAd");
            _btnWatchAd = Util.GetChild<Button>(_watchAd, "Button");
            _txtWatchAd = Util.GetChild<Text>(_watchAd, "Button/Text");

            _txtScore = transform.FindChild("TxtScore").GetComponent<Text>();
            _txtBestLabel = transform.FindChild("TxtBestLabel").GetComponent<Text>();
            _txtBestScore = transform.FindChild("TxtBestScore").GetComponent<Text>();
            _txtTapToReplay = transform.FindChild("TxtTapToReplay").GetComponent<Text>();
            _newHighscore = transform.FindChild("NewHighscore").gameObject;
            _txtNewHighscore = Util.GetChild<Text>(_newHighscore, "Text");

            transform.FindChild("FreeSpace").GetComponent<Button>().onClick.AddListener(() => { FreeSpaceClickEvent(); });
            Util.GetChild<Button>(gameObject, "Buttons/BtnHome/Button").onClick.AddListener(() => { BtnHomeClickEvent(); });
            Util.GetChild<Button>(gameObject, "Buttons/BtnSkins/Button").onClick.AddListener(() => { BtnSkinsClickEvent(); });
            Util.GetChild<Button>(gameObject, "Buttons/BtnShare/Button").onClick.AddListener(() => { BtnShareClickEvent(); });
            Util.GetChild<Button>(gameObject, "Buttons/BtnRate/Button").onClick.AddListener(() => { BtnRateClickEvent(); });
            Util.GetChild<Button>(gameObject, "Buttons/BtnLeaderboard/Button").onClick.AddListener(() => { BtnLeaderboardClickEvent(); });
            _btnWatchAd.onClick.AddListener(OnWatchAdClick);

            _watchAd.SetActive(false);
            _newHighscore.SetActive(false);
        }

        public void UpdateTexts()
        {
            _txtBestLabel.text = LanguageTexts.PopupTexts.LevelEndBest;
            _txtTapToReplay.text = LanguageTexts.PopupTexts.LevelEndTapToReplay;
            _txtNewHighscore.text = LanguageTexts.PopupTexts.LevelEndNewHighscore;
            _txtWatchAd.text = LanguageTexts.PopupTexts.LevelEndEarnFreeGems;
        }

        /// <summary>
        /// Fills in the run's result and animates the popup in; the offer of a rewarded video
        /// appears only when AdsManager says it is its turn.
        /// </summary>
        public void ShowAnim(Action onShown)
        {
            _txtScore.text = ScoreManager.Score.ToString();
            _txtBestScore.text = ScoreManager.BestScore.ToString();
            _newHighscore.SetActive(GameManager.Instance.isHighscoreAchieved);
            _watchAd.SetActive(AdsManager.Instance.IsIncentivizedAdShowTime());
            _btnWatchAd.interactable = true;

            ShowAnimated(PopupAnimationType.Scale, onShown);
        }

        /// <summary>
        /// Comes back after the skins popup closes.
        /// </summary>
        public void ShowWithScaleAnimation()
        {
            ShowAnimated(PopupAnimationType.Scale, null);
        }

        /// <summary>
        /// Leaves the popup hidden and clean before the scene reloads; it is kept across loads.
        /// </summary>
        public void Reset()
        {
            HideFast();
            _newHighscore.SetActive(false);
        }

        public void ResetWatchAd()
        {
            _watchAd.SetActive(false);
            AdsManager.Instance.IncentivizedAdCloseEvent -= OnIncentivizedAdClosed;
        }

        private void OnWatchAdClick()
        {
            // The offer is taken once per game over.
            _btnWatchAd.interactable = false;
            AdsManager.Instance.IncentivizedAdCloseEvent -= OnIncentivizedAdClosed;
            AdsManager.Instance.IncentivizedAdCloseEvent += OnIncentivizedAdClosed;
            AdsManager.Instance.ShowIncentivizedAd();
        }

        private void OnIncentivizedAdClosed(string state)
        {
            ResetWatchAd();

            // A failed or skipped video earns nothing; the gem counter shows the reward at once.
            if (state == VideoCompleteState)
            {
                RewardVideoWatchedEvent(state);
                UIManager.Instance.GemUI.UpdateGemCountText(ScoreManager.GemsBalance);
            }
        }
    }
}
