/*
 * Runs one scene's game session. Awake checks the loader gate and spawns an object pool, and Start
 * hands off to the Init coroutine, which gathers the singleton managers, wires event handlers and
 * asks RushSaltr to load levels. When that data arrives, skins, store, ads, gameplay and tutorial
 * are initialized, and either the level start popup appears or play begins at once. During play,
 * gameplay events drive the score and gem UI, switch to and from a bonus level through a pipe, and
 * end in a game-over sequence that credits gems, may show an interstitial and opens the level end
 * popup. Every restart runs through one handler that removes listeners and reloads the main scene,
 * and two static flags carry menu state across those reloads.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Soomla;
using DG.Tweening;
using Welnora.Core.Utils;
using Welnora.GamePlatform;
using Welnora.Rush.Skin;
using Welnora.Rush.Utils;
using Welnora.UI;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Welnora.Rush.Managers
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key whose string value is sent as the "UserPaid" analytics parameter;
        /// "false" is used when the key was never set.
        /// </summary>
        public const string IsPaidUserToken = "IsPaidUser";
        /// <summary>
        /// Starts with an empty handler, so OnInput can invoke it without a null check. Outside
        /// code cannot remove that handler because it has no reference to the lambda.
        /// </summary>
        public event Action<InputType> InputEvent = (inputType) => { };
        /// <summary>
        /// Assigned only in Awake after the loader gate passes; if the splash scene is loaded
        /// instead, it stays as it was.
        /// </summary>
        public static GameManager Instance { get; private set; }

        private GameplayManager _gameplayManager;
        private BonusGameplayManager _bonusGameplayManager;

        private InputManager _inputManager;
        private UIManager _uiManager;

        private RushSaltr _rushSaltr;
        /// <summary>
        /// Static, so it outlives the scene reload that every restart triggers. While true, the
        /// reloaded scene shows the level start popup; while false, it goes straight into
        /// StartGame. Home sets it true, and starting play or picking a skin sets it false.
        /// </summary>
        private static bool _isLevelStartPopupShown = true;
        private GameAchievementManager _achievementManager;
        private AdsManager _adsManager;
        private UpdateChecker _updateChecker;

        private TutorialManager _tutorialManager;

        private int _collectedGemCountInOneGame;
        private bool _useCache = false;
        /// <summary>
        /// Set once the live score passes a non-zero best score, then passed to share and
        /// game-complete analytics.
        /// </summary>
        public bool isHighscoreAchieved;
        /// <summary>
        /// Static and true only until the first data load in this process, which uses it to destroy
        /// the splash and pick the first-launch path.
        /// </summary>
        private static bool _isNewRun = true;
        /// <summary>
        /// True between entering and leaving the bonus pipe; OnGemCountChanged uses it to pick the
        /// per-gem multiplier.
        /// </summary>
        public bool isInBonusLevel = false;

        #region Lifecycle

        /// <summary>
        /// Bottom parts of obstacles stay visible until the obstacle tutorial has been shown.
        /// </summary>
        public bool CanShowObstaclesBottomParts()
        {
            return !TutorialManager.Instance.obstacleTutorialIsShown;
        }

        #region Init

        private void Awake()
        {
            // Without the loader's pass flag, the splash scene is loaded and no pool or Instance
            // is set up.
            if (!MainSceneLoader.IsPassed)
            {
                SceneManager.LoadSplashScene();
                return;
            }

            Instance = this;
            CreatePool();
        }

        private void CreatePool()
        {
            // The SD or HD pool prefab is chosen by device class; the clone is not stored, so it
            // lives on as a scene object.
            if (MainLevelProvider.IsSDDevice())
            {
                Instantiate(Resources.Load("PoolSd"));
            }
            else
            {
                Instantiate(Resources.Load("PoolHd"));
            }
        }

        void Start()
        {
            // The promo request is skipped once the no-ads purchase is recorded.
            if (!AdsManager.Instance.IsNoAdsPurchased)
            {
                KetchappPromo.RequestKetchappPromo();
            }
            // Multi-touch stays off in menus; StartGame turns it on for play and OnGameOver turns
            // it off again.
            Input.multiTouchEnabled = false;
            StartCoroutine(Init());
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background. The game pauses only if
        /// play has started, and a false call does nothing here, because resuming waits for the
        /// pause popup's play button.
        /// </summary>
        public void OnApplicationPause(bool paused)
        {
            if (paused && GameplayManager.Instance.IsGameStarted)
            {
                PauseGame(true);
            }
        }

        private IEnumerator Init()
        {
            // Waiting until the end of the first frame means every scene object's Start has
            // already run before the singletons below are fetched.
            yield return new WaitForEndOfFrame();

            Application.targetFrameRate = 60;

            _collectedGemCountInOneGame = 0;

            // GameplayManager is looked up as a named child of this object's parent, not through a
            // singleton.
            _gameplayManager = transform.parent.gameObject.GetChild<GameplayManager>(GONames.GameplayManager);

            _uiManager = UIManager.Instance;
            _rushSaltr = RushSaltr.Instance;
            _achievementManager = GameAchievementManager.Instance;
            _inputManager = InputManager.Instance;
            _adsManager = AdsManager.Instance;
            _tutorialManager = TutorialManager.Instance;

            // Input stays blocked until OnGameplayIsReady, with no start popup, or until the start
            // popup finishes hiding.
            _inputManager.IsInputAllowed = false;

            _updateChecker = new UpdateChecker();

            RateUsManager.Instance.MaxGameplayCount = GameSettings.ShowRateUsAfterPlayCount;

            _achievementManager.Init();

            _uiManager.SetCamera(Camera.main);
            _uiManager.ScoreUI.UpdateScoreText(0);
            _uiManager.ScoreUI.MakeColorWhite();
            _uiManager.ScoreUI.Hide();
            _uiManager.GemUI.Hide();
            _uiManager.LevelStartPopup.SettingsFreespace.SetActive(false);
            _uiManager.ScoreUI.ResetAchievement();

            // Listeners, including DataLoaded, must be attached before LoadLevels below, or a load
            // that reports back right away would be missed.
            InitListeners();

            _useCache = !DevButtonsScript.GetDevButtonsDevMode();

            // Loading continues in OnRushSaltrDataLoaded when DataLoaded fires.
            _rushSaltr.LoadLevels();

            _uiManager.GemUI.UpdateGemCountText(SoomlaScript.Instance.GetGemBalance());
        }

        private void InitListeners()
        {
            InitUIListeners();

            RushLangManager.LanguageChangedEvent += OnRushLangManagerLanguageChanged;
            _gameplayManager.GameOverEvent += OnGameOver;
            _gameplayManager.GemCountChangedEvent += OnGemCountChanged;
            _gameplayManager.GameScoreChangedEvent += OnGameScoreChanged;
            _gameplayManager.HeroDiedEvent += OnHeroDied;

            // Fires once the gameplay scene is built; input routing is chosen there.
            _gameplayManager.GameplayIsReady += OnGameplayIsReady;

            _gameplayManager.PipeEnteredEvent += OnPipeEntered;

            _rushSaltr.DataLoaded += OnRushSaltrDataLoaded;
            _achievementManager.GameUserAuthentication += OnGameUserAuthentication;
        }

        /// <summary>
        /// Entry into the bonus level. Everything inside the callback runs while the screen fader
        /// has the view covered, so the swap of UI and managers is not seen. A fresh
        /// BonusGameplayManager component is added each time, and its gem events feed the same
        /// OnGemCountChanged handler as the main level.
        /// </summary>
        private void OnPipeEntered()
        {
            isInBonusLevel = true;
            _uiManager.ScreenFader.SwitchScreen(delegate
            {
                _uiManager.ScoreUI.Hide();
                _uiManager.GemUI.Show();
                _gameplayManager.PrepareForBonusLevel();
                TutorialManager.Instance.ShowBonusTutorial();
                GameObject bonusGameplayManagerObject = transform.parent.gameObject.GetChild("BonusGameplayManager");
                _bonusGameplayManager = bonusGameplayManagerObject.AddComponent<BonusGameplayManager>();
                _bonusGameplayManager.PipeExitedEvent += OnPipeExited;
                _bonusGameplayManager.GemCountChangedEvent += OnGemCountChanged;
                _bonusGameplayManager.Init();
                _bonusGameplayManager.PrepareForBonusLevel();
            }, true);
        }

        /// <summary>
        /// Unsubscribing before the fade means a second exit event during the transition cannot
        /// start another switch.
        /// </summary>
        private void OnPipeExited()
        {
            isInBonusLevel = false;
            _bonusGameplayManager.PipeExitedEvent -= OnPipeExited;
            _uiManager.ScreenFader.SwitchScreen(delegate
            {
                _uiManager.ScoreUI.Show();
                _uiManager.GemUI.Hide();
                _bonusGameplayManager.PrepareForMainLevel();
                // The bonus level's gem count is handed to the main level before the bonus
                // component is destroyed; the floater shown 1.5 seconds later uses the same count.
                _gameplayManager.PrepareForMainLevel(_bonusGameplayManager.GetGemCount);

                Destroy(_bonusGameplayManager);

                StartCoroutine(DelayedShowFloater());
            }, false);
        }

        private IEnumerator DelayedShowFloater()
        {
            // WaitForSeconds runs on scaled time, so a pause (timeScale 0) also holds back the
            // floater.
            yield return new WaitForSeconds(1.5f);
            _gameplayManager.CreateFloater(_bonusGameplayManager.GetGemCount);
        }

        /// <summary>
        /// Counts the skin pairs that are still locked, for the "CharactersToUnlock" analytics
        /// parameter; returns 0 if every pair is unlocked.
        /// </summary>
        private int GetLockedSkinsCount()
        {
            int count = 0;
            foreach (SkinPair skinPair in SkinPairs.Instance.GetOrderedSkinPairs())
            {
                if (SkinManager.Instance.IsLocked(skinPair.Id))
                {
                    count++;
                }
            }
            return count;
        }

        private void OnRushLangManagerLanguageChanged()
        {
            _uiManager.UpdateTexts();

            // TutorialManager.Instance is checked for null before its texts are refreshed.
            if (TutorialManager.Instance != null)
            {
                TutorialManager.Instance.UpdateTexts();
            }
        }

        private void OnGameplayIsReady()
        {
            _uiManager.Loading.Hide();

            // With the start popup showing, input stays off here and is turned on when the popup
            // is dismissed.
            if (!_isLevelStartPopupShown)
            {
                _inputManager.IsInputAllowed = true;
            }

            // When it is the tutorial's turn, input reaches OnInput through the tutorial manager,
            // which can filter it, and OnTutorialFinished switches the source back to InputManager
            // later. Otherwise InputManager feeds OnInput directly, along with key shortcuts.
            if (_tutorialManager.IsTutorialTurnToShow())
            {
                _tutorialManager.InputEvent += OnInput;
                _tutorialManager.TutorialFinishedEvent += OnTutorialFinished;
            }
            else
            {
                _inputManager.InputEvent += OnInput;
                _inputManager.CustomInputEvent += OnCustomInput;
            }
        }

        private void OnCustomInput(KeyCode keyCode)
        {
            // A enters the bonus pipe directly and P goes through the same path as the app being
            // sent to the background.
            switch (keyCode)
            {
                case KeyCode.A:
                    OnPipeEntered();
                    break;
                case KeyCode.P:
                    OnApplicationPause(true);
                    break;
                case KeyCode.U:
                    OnApplicationPause(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tapping empty space on the level end popup counts as a restart only after the hero has
        /// died, and that handler removes itself when it runs.
        /// </summary>
        private void OnHeroDied()
        {
            _uiManager.LevelEndPopup.FreeSpaceClickEvent += OnLevelEndPopupBtnFreespaceClick;
        }

        /// <summary>
        /// Swaps the input source from the tutorial back to InputManager. This mirrors
        /// SwitchInputToTutorial, so the two must stay symmetric or OnInput would fire twice or not
        /// at all.
        /// </summary>
        private void OnTutorialFinished()
        {
            _tutorialManager.InputEvent -= OnInput;
            _tutorialManager.TutorialFinishedEvent -= OnTutorialFinished;

            _inputManager.InputEvent += OnInput;
            _inputManager.CustomInputEvent += OnCustomInput;
        }

        /// <summary>
        /// Each handler is removed before it is added, so running this again on the same popup
        /// objects keeps exactly one subscription per handler.
        /// </summary>
        private void InitUIListeners()
        {
            _uiManager.LanguagePopup.BtnBackClickEvent -= OnLanguagePopupBtnBackClick;
            _uiManager.LanguagePopup.BtnBackClickEvent += OnLanguagePopupBtnBackClick;
            _uiManager.LanguagePopup.LanguageChangedEvent -= OnLanguagePopupLanguageChanged;
            _uiManager.LanguagePopup.LanguageChangedEvent += OnLanguagePopupLanguageChanged;

            _uiManager.PausePopup.BtnPlayClickEvent -= OnPausePopupBtnPlayClick;
            _uiManager.PausePopup.BtnPlayClickEvent += OnPausePopupBtnPlayClick;

            _uiManager.SettingsPopup.BtnLanguageClickEvent -= OnSettingsPopupBtnLanguageClick;
            _uiManager.SettingsPopup.BtnLanguageClickEvent += OnSettingsPopupBtnLanguageClick;
            _uiManager.SettingsPopup.PlexFbPageLikedEvent -= OnPlexFbPageLiked;
            _uiManager.SettingsPopup.PlexFbPageLikedEvent += OnPlexFbPageLiked;

            _uiManager.LevelEndPopup.BtnHomeClickEvent -= OnLevelEndPopupBtnHomeClick;
            _uiManager.LevelEndPopup.BtnHomeClickEvent += OnLevelEndPopupBtnHomeClick;
            _uiManager.LevelEndPopup.BtnSkinsClickEvent -= OnLevelEndPopupBtnSkinsClick;
            _uiManager.LevelEndPopup.BtnSkinsClickEvent += OnLevelEndPopupBtnSkinsClick;

            _uiManager.LevelEndPopup.BtnShareClickEvent -= OnBtnShareClick;
            _uiManager.LevelEndPopup.BtnShareClickEvent += OnBtnShareClick;
            _uiManager.LevelEndPopup.BtnRateClickEvent -= OnBtnRateClick;
            _uiManager.LevelEndPopup.BtnRateClickEvent += OnBtnRateClick;
            _uiManager.LevelEndPopup.BtnLeaderboardClickEvent -= OnBtnLeaderboardClick;
            _uiManager.LevelEndPopup.BtnLeaderboardClickEvent += OnBtnLeaderboardClick;
            _uiManager.LevelEndPopup.RewardVideoWatchedEvent -= RewardVideoWatched;
            _uiManager.LevelEndPopup.RewardVideoWatchedEvent += RewardVideoWatched;

            _uiManager.SkinPopup.LockedSkinPairSelectedEvent -= OnSkinPopupLockedSkinPairSelected;
            _uiManager.SkinPopup.LockedSkinPairSelectedEvent += OnSkinPopupLockedSkinPairSelected;
            _uiManager.SkinPopup.BtnBackClickEvent -= OnSkinPopupBtnBackClick;
            _uiManager.SkinPopup.BtnBackClickEvent += OnSkinPopupBtnBackClick;
            _uiManager.SkinPopup.BtnPlusClickEvent -= OnSkinPopupBtnPlusClick;
            _uiManager.SkinPopup.BtnPlusClickEvent += OnSkinPopupBtnPlusClick;

            _uiManager.SkinPreviewPopup.BtnCloseClickEvent -= OnSkinPreviewPopupBtnCloseClick;
            _uiManager.SkinPreviewPopup.BtnCloseClickEvent += OnSkinPreviewPopupBtnCloseClick;
            _uiManager.SkinPreviewPopup.SkinPairUnlockedEvent -= OnSkinUnlocked;
            _uiManager.SkinPreviewPopup.SkinPairUnlockedEvent += OnSkinUnlocked;
            _uiManager.SkinPreviewPopup.BtnPlusClickEvent -= OnSkinPreviewPopupBtnPlusClick;
            _uiManager.SkinPreviewPopup.BtnPlusClickEvent += OnSkinPreviewPopupBtnPlusClick;
            _uiManager.SkinPreviewPopup.BtnPlayClickEvent -= OnSkinPopupSkinPairChanged;
            _uiManager.SkinPreviewPopup.BtnPlayClickEvent += OnSkinPopupSkinPairChanged;
            _uiManager.SkinPreviewPopup.SkinPairReversedEvent -= OnSkinPreviewPopupSkinPairReversed;
            _uiManager.SkinPreviewPopup.SkinPairReversedEvent += OnSkinPreviewPopupSkinPairReversed;

            _uiManager.BuyGemsPopup.BtnBackClickEvent -= OnBuyGemsPopupBtnBackClick;
            _uiManager.BuyGemsPopup.BtnBackClickEvent += OnBuyGemsPopupBtnBackClick;

            _uiManager.HelpUI.BtnHelpClickEvent -= OnBtnHelpClick;
            _uiManager.HelpUI.BtnHelpClickEvent += OnBtnHelpClick;
        }

        private void OnSettingsPopupBtnLanguageClick()
        {
            // While the language popup is open, the blocker and the disabled settings label hold
            // back input behind it; both are restored by OnLanguagePopupBtnBackClick.
            _uiManager.LanguagePopup.Show(PopupAnimationType.Scale, EnableLevelStartPopupButtons);
            _uiManager.Blocker.SetActive(true);
            _uiManager.SettingsPopup.LabelSettings.enabled = false;
        }

        private void OnLanguagePopupLanguageChanged(Language language)
        {
            RushLangManager.ChangeLanguage(language);
        }

        private void OnLanguagePopupBtnBackClick()
        {
            _uiManager.SettingsPopup.LabelSettings.enabled = true;
            _uiManager.Blocker.SetActive(false);
            // The popup object is deactivated only after its hide animation ends.
            _uiManager.LanguagePopup.Hide(PopupAnimationType.Scale, () => { _uiManager.LanguagePopup.gameObject.SetActive(false); });
        }

        private void OnPausePopupBtnPlayClick()
        {
            AudioPlayer.Instance.PlaySound(GameSound.ButtonTap);
            PauseGame(false);
        }

        /// <summary>
        /// Start popup handlers are attached only while the flag says the popup is the active
        /// screen. They are added without a prior removal, and RemoveUIListeners detaches them
        /// before each scene reload.
        /// </summary>
        private void InitLevelStartPopupListeners()
        {
            if (_isLevelStartPopupShown)
            {
                _uiManager.LevelStartPopup.BtnPlayClickEvent += OnBtnPlayClick;
                _uiManager.LevelStartPopup.BtnLanguageClickEvent += OnSettingsPopupBtnLanguageClick;
                _uiManager.LevelStartPopup.BtnSkinsClickEvent += OnLevelStartPopupBtnSkinsClick;
                _uiManager.LevelStartPopup.BtnRateClickEvent += OnBtnRateClick;
                _uiManager.LevelStartPopup.BtnLeaderboardClickEvent += OnBtnLeaderboardClick;
                _uiManager.LevelStartPopup.SettingsFreeSpaceClickEvent += OnSettingsFreespaceClick;
                _uiManager.LevelStartPopup.FreeSpaceClickEvent += OnLevelStartPopupBtnFreeSpaceClick;
                _uiManager.LevelStartPopup.BtnSettingsClickEvent += OnBtnSettingsClick;
            }
        }

        private void OnSkinPreviewPopupSkinPairReversed(SkinPairID skinPairId)
        {
            SkinManager.Instance.ReverseSkin(skinPairId);
            // The start popup's characters are rebuilt so they show the reversed pair.
            _uiManager.LevelStartPopup.InitCharacters();
        }

        private void OnSettingsFreespaceClick()
        {
            _uiManager.LevelStartPopup.PerformSettingClick();
        }

        /// <summary>
        /// Detaches every UI handler this class attaches, including the start popup ones, so the
        /// destroyed instance is not called after the main scene reloads.
        /// </summary>
        private void RemoveUIListeners()
        {
            _uiManager.LanguagePopup.BtnBackClickEvent -= OnLanguagePopupBtnBackClick;
            _uiManager.LanguagePopup.LanguageChangedEvent -= OnLanguagePopupLanguageChanged;

            _uiManager.PausePopup.BtnPlayClickEvent -= OnPausePopupBtnPlayClick;

            _uiManager.SettingsPopup.BtnLanguageClickEvent -= OnSettingsPopupBtnLanguageClick;
            _uiManager.SettingsPopup.PlexFbPageLikedEvent -= OnPlexFbPageLiked;

            _uiManager.LevelEndPopup.FreeSpaceClickEvent -= OnLevelEndPopupBtnFreespaceClick;
            _uiManager.LevelEndPopup.BtnHomeClickEvent -= OnLevelEndPopupBtnHomeClick;
            _uiManager.LevelEndPopup.BtnSkinsClickEvent -= OnLevelEndPopupBtnSkinsClick;
            _uiManager.LevelEndPopup.BtnShareClickEvent -= OnBtnShareClick;
            _uiManager.LevelEndPopup.BtnRateClickEvent -= OnBtnRateClick;
            _uiManager.LevelEndPopup.BtnLeaderboardClickEvent -= OnBtnLeaderboardClick;

            _uiManager.SkinPopup.LockedSkinPairSelectedEvent -= OnSkinPopupLockedSkinPairSelected;
            _uiManager.SkinPopup.BtnBackClickEvent -= OnSkinPopupBtnBackClick;
            _uiManager.SkinPopup.BtnPlusClickEvent -= OnSkinPopupBtnPlusClick;

            _uiManager.SkinPreviewPopup.BtnCloseClickEvent -= OnSkinPreviewPopupBtnCloseClick;
            _uiManager.SkinPreviewPopup.SkinPairUnlockedEvent -= OnSkinUnlocked;
            _uiManager.SkinPreviewPopup.BtnPlusClickEvent -= OnSkinPreviewPopupBtnPlusClick;
            _uiManager.SkinPreviewPopup.BtnPlayClickEvent -= OnSkinPopupSkinPairChanged;
            _uiManager.SkinPreviewPopup.SkinPairReversedEvent -= OnSkinPreviewPopupSkinPairReversed;

            _uiManager.BuyGemsPopup.BtnBackClickEvent -= OnBuyGemsPopupBtnBackClick;

            _uiManager.HelpUI.BtnHelpClickEvent -= OnBtnHelpClick;

            _uiManager.LevelStartPopup.BtnPlayClickEvent -= OnBtnPlayClick;
            _uiManager.LevelStartPopup.BtnLanguageClickEvent -= OnSettingsPopupBtnLanguageClick;
            _uiManager.LevelStartPopup.BtnSkinsClickEvent -= OnLevelStartPopupBtnSkinsClick;
            _uiManager.LevelStartPopup.BtnRateClickEvent -= OnBtnRateClick;
            _uiManager.LevelStartPopup.BtnLeaderboardClickEvent -= OnBtnLeaderboardClick;
            _uiManager.LevelStartPopup.FreeSpaceClickEvent -= OnLevelStartPopupBtnFreeSpaceClick;
            _uiManager.LevelStartPopup.SettingsFreeSpaceClickEvent -= OnSettingsFreespaceClick;
            _uiManager.LevelStartPopup.BtnSettingsClickEvent -= OnBtnSettingsClick;
        }

        private void OnPlexFbPageLiked()
        {
            // Credits the gems gathered so far this game plus a fixed 100.
            ScoreManager.GiveCollectedGems(_collectedGemCountInOneGame + 100);
        }

        private void OnLevelStartPopupBtnSkinsClick()
        {
            OnBtnSkinsClick(true, false);
            // Records which popup opened the skins popup, so OnSkinPopupBtnBackClick can return to
            // it.
            SkinPopup.lastOpenedPopup = _uiManager.LevelStartPopup;
            _uiManager.LevelStartPopup.HideFast();
        }

        private void OnLevelEndPopupBtnSkinsClick()
        {
            UIManager.Instance.GemAddedUI.Idle();
            OnBtnSkinsClick(true, false);
            SkinPopup.lastOpenedPopup = _uiManager.LevelEndPopup;
            _uiManager.LevelEndPopup.HideFast();
        }

        private void OnSkinPreviewPopupBtnCloseClick()
        {
            // The skins popup opens again only after the preview has faded out and been
            // deactivated.
            _uiManager.SkinPreviewPopup.Hide(PopupAnimationType.Fade, () =>
            {
                _uiManager.SkinPreviewPopup.gameObject.SetActive(false);
                OnBtnSkinsClick(true, true);
            });
        }

        private void OnSkinPopupLockedSkinPairSelected(SkinPair skinPair)
        {
            _uiManager.SkinPopup.Hide(PopupAnimationType.Fade, () =>
            {
                _uiManager.SkinPopup.gameObject.SetActive(false);
                // The index comes from the ordered skin list; List.IndexOf yields -1 if the pair
                // is not in it.
                _uiManager.SkinPreviewPopup.Show(ScoreManager.GemsBalance, PopupAnimationType.Scale,
                    SkinPairs.Instance.GetOrderedSkinPairs().IndexOf(skinPair));
            });
        }

        /// <summary>
        /// Must run before the main scene reloads. It removes the UI handlers and the language,
        /// input, gameplay, data and authentication handlers that would otherwise point at this
        /// instance.
        /// </summary>
        private void RemoveListeners()
        {
            RemoveUIListeners();

            RushLangManager.LanguageChangedEvent -= OnRushLangManagerLanguageChanged;

            _inputManager.InputEvent -= OnInput;
            _inputManager.CustomInputEvent -= OnCustomInput;
            _gameplayManager.GameOverEvent -= OnGameOver;
            _gameplayManager.GemCountChangedEvent -= OnGemCountChanged;
            _gameplayManager.GameScoreChangedEvent -= OnGameScoreChanged;

            _rushSaltr.DataLoaded -= OnRushSaltrDataLoaded;

            _achievementManager.GameUserAuthentication -= OnGameUserAuthentication;

            _uiManager.LevelEndPopup.RewardVideoWatchedEvent -= RewardVideoWatched;
        }

        private void RewardVideoWatched(string state)
        {
            // The state string is not used; each completed video credits the fixed reward and
            // reports it to analytics.
            ScoreManager.GiveCollectedGems(GameSettings.RewardedVideoGemCount);
            RushAnalytics.Instance.TrackVideoAd(GameSettings.RewardedVideoGemCount);
        }

        private void OnSkinPopupBtnBackClick()
        {
            SoundSettingsPanel.Instance.Hide();
            _uiManager.SkinPopup.Hide(PopupAnimationType.Scale, () =>
            {
                _uiManager.SkinPopup.gameObject.SetActive(false);

                // The level end popup is restored with gem UI and keeps the blocker on, as set at
                // game over. Any other opener gets the blocker turned off, and a null opener
                // leaves no popup shown.
                if (SkinPopup.lastOpenedPopup is LevelEndPopup)
                {
                    _uiManager.LevelEndPopup.ShowWithScaleAnimation();
                    _uiManager.GemUI.UpdateGemCountText(ScoreManager.GemsBalance);
                    _uiManager.GemUI.Show();
                }
                else
                {
                    _uiManager.Blocker.SetActive(false);
                    if (SkinPopup.lastOpenedPopup is LevelStartPopup)
                    {
                        _uiManager.LevelStartPopup.ShowWithScaleAnimation();
                    }
                    else if (SkinPopup.lastOpenedPopup != null)
                    {
                        SkinPopup.lastOpenedPopup.ShowFast();
                    }
                }
            });
        }

        private void OnSkinPopupBtnPlusClick()
        {
            _uiManager.SkinPopup.Hide(PopupAnimationType.Fade, () =>
            {
                _uiManager.SkinPopup.gameObject.SetActive(false);
                // Remembers the skins popup, so closing the buy-gems popup reopens it.
                _uiManager.BuyGemsPopup.lastOpenedPopup = _uiManager.SkinPopup;
                _uiManager.BuyGemsPopup.Show(ScoreManager.GemsBalance, true);
            });
        }

        private void OnSkinPopupSkinPairChanged(SkinPairID skinPairId)
        {
            // Clearing the flag before the restart makes the reloaded scene skip the start popup
            // and begin play with the chosen skin.
            _isLevelStartPopupShown = false;
            SkinManager.Instance.SelectSkin(skinPairId);
            _uiManager.SkinPopup.Hide(PopupAnimationType.None, () => { _uiManager.SkinPopup.gameObject.SetActive(false); });
            _uiManager.SkinPreviewPopup.Hide(() => { _uiManager.SkinPreviewPopup.gameObject.SetActive(false); });
            SoundSettingsPanel.Instance.Hide();

            OnLevelEndPopupBtnFreespaceClick();
        }

        private void OnSkinUnlocked(SkinPair skinPair)
        {
            SkinManager.Instance.UnlockSkin(skinPair.Id);
            RushAnalytics.Instance.TrackSkinPairUnlock(skinPair);
        }

        private void OnSkinPreviewPopupBtnPlusClick()
        {
            _uiManager.SkinPreviewPopup.Hide(PopupAnimationType.Fade, () =>
            {
                _uiManager.SkinPreviewPopup.gameObject.SetActive(false);
                _uiManager.BuyGemsPopup.lastOpenedPopup = _uiManager.SkinPreviewPopup;
                _uiManager.BuyGemsPopup.Show(ScoreManager.GemsBalance, true);
            });
        }

        private void PauseGame(bool paused)
        {
            // timeScale 0 freezes scaled-time movement and WaitForSeconds coroutines; 1 resumes
            // them. Input is blocked, and the UI event system receives the paused flag, so it is
            // on only while the pause popup is open.
            Time.timeScale = (paused ? 0 : 1);
            _inputManager.IsInputAllowed = !paused;
            _uiManager.EventSystemSetActive(paused);
            if (paused)
            {
                _uiManager.PausePopup.UpdateToggles();
                _uiManager.PausePopup.ShowFast();
            }
            else
            {
                _uiManager.PausePopup.HideFast();
            }
        }

        /// <summary>
        /// Reverse of OnTutorialFinished. The tutorial manager becomes the only input source for
        /// OnInput, and key shortcuts are detached.
        /// </summary>
        public void SwitchInputToTutorial()
        {
            _tutorialManager.InputEvent += OnInput;
            _tutorialManager.TutorialFinishedEvent += OnTutorialFinished;
            _inputManager.InputEvent -= OnInput;
            _inputManager.CustomInputEvent -= OnCustomInput;
        }

        public void ReversePair(SkinPair pair)
        {
            OnSkinPreviewPopupSkinPairReversed(pair.Id);
        }

        /// <summary>
        /// Gems gathered this game are added to the stored balance, because PerformGameOver credits
        /// them only later. For example, a stored 80 plus 30 collected gives 110, so a locked pair
        /// priced 100 counts as available and the method returns true at the first such pair.
        /// </summary>
        public bool CheckNewAvailableSkin()
        {
            int balance = SoomlaScript.Instance.GetGemBalance();
            if (_collectedGemCountInOneGame != 0)
            {
                balance += _collectedGemCountInOneGame;
            }

            foreach (var pair in SkinPairs.Instance.GetSkinPairs())
            {
                if (IsSkinAvailableForPurchase(pair, balance))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The price check is inclusive: a balance of exactly the price qualifies, but only while
        /// the pair is still locked.
        /// </summary>
        public bool IsSkinAvailableForPurchase(SkinPair skinPair, int balance)
        {
            if (skinPair.price <= balance && SkinManager.Instance.IsLocked(skinPair.Id))
            {
                return true;
            }
            return false;
        }

        private void OnBuyGemsPopupBtnBackClick()
        {
            // After the hide, the popup that opened buy-gems is shown again with the current
            // balance. -1 is passed as the preview index when the preview popup is restored.
            _uiManager.BuyGemsPopup.Hide(true, () =>
            {
                _uiManager.BuyGemsPopup.gameObject.SetActive(false);
                if (_uiManager.BuyGemsPopup.lastOpenedPopup != null)
                {
                    if (_uiManager.BuyGemsPopup.lastOpenedPopup is SkinPopup)
                    {
                        (_uiManager.BuyGemsPopup.lastOpenedPopup as SkinPopup).Show(ScoreManager.GemsBalance, PopupAnimationType.Fade);
                    }
                    else if (_uiManager.BuyGemsPopup.lastOpenedPopup is SkinPreviewPopup)
                    {
                        (_uiManager.BuyGemsPopup.lastOpenedPopup as SkinPreviewPopup).Show(ScoreManager.GemsBalance,
                            PopupAnimationType.Fade, -1);
                    }
                }
            });
        }

        private void OnBtnHelpClick()
        {
            // Resetting the shown count makes the tutorial's turn come again. The restart below
            // reuses the current flag, which is already false during play, so the reloaded scene
            // starts straight into play and the tutorial.
            _tutorialManager.ResetShownCount();
            PlayerPrefs.SetInt("FixedTheme", 1);
            _tutorialManager.HideStaticTutorial();
            OnLevelEndPopupBtnFreespaceClick();
        }

        private void OnLevelStartPopupBtnFreeSpaceClick()
        {
            // Buttons are disabled and this handler unsubscribes itself first, so repeated taps
            // during the hide animation cannot start the game twice.
            _uiManager.LevelStartPopup.DisableButtons();
            _uiManager.LevelStartPopup.FreeSpaceClickEvent -= OnLevelStartPopupBtnFreeSpaceClick;
            _uiManager.LevelStartPopup.HideHintText();
            _isLevelStartPopupShown = false;
            _uiManager.Loading.Show();

            // Input is turned on and play starts only after the popup's hide animation has
            // finished.
            _uiManager.LevelStartPopup.Hide(() =>
            {
                _uiManager.LevelStartPopup.gameObject.SetActive(false);
                _inputManager.IsInputAllowed = true;
                StartGame();
                _uiManager.Loading.Hide();
            });
        }

        /// <summary>
        /// Shared restart path for free-space taps, Home, skin choice and Help. It resets popup and
        /// gem counters, detaches listeners and reloads the main scene, and the static start-popup
        /// flag decides what the new scene shows.
        /// </summary>
        private void OnLevelEndPopupBtnFreespaceClick()
        {
            _uiManager.LevelEndPopup.Reset();
            _uiManager.LevelEndPopup.FreeSpaceClickEvent -= OnLevelEndPopupBtnFreespaceClick;
            _uiManager.Loading.Show();
            _uiManager.LevelEndPopup.ResetWatchAd();
            RemoveListeners();

            GemAddedUI.Instance.ResetCounter();
            _uiManager.GemAddedUI.Idle();

            _uiManager.Blocker.SetActive(false);

            SceneManager.LoadMainScene();
        }

        private void OnLevelEndPopupBtnHomeClick()
        {
            // Setting the flag first makes the reloaded scene open on the start popup instead of
            // starting play.
            _isLevelStartPopupShown = true;
            OnLevelEndPopupBtnFreespaceClick();
        }

        private void OnBtnPlayClick()
        {
            OnLevelStartPopupBtnFreeSpaceClick();
        }

        private void OnBtnFbLikeClick()
        {
            FBPage.Open();
        }

        private void OnBtnSkinsClick(bool isAnimated = false, bool isFromPreview = false)
        {
            _uiManager.Blocker.SetActive(true);
            SoundSettingsPanel.Instance.Show();
            // EnableLevelStartPopupButtons is passed as a callback to the skins popup.
            _uiManager.SkinPopup.Show(ScoreManager.GemsBalance, PopupAnimationType.Scale, EnableLevelStartPopupButtons, isFromPreview);
            _uiManager.GemUI.Hide();
        }

        private void EnableLevelStartPopupButtons()
        {
            _uiManager.LevelStartPopup.EnableButtons();
        }

        private void OnBtnShareClick()
        {
            // The shared screenshot is tagged with the current score, and analytics also records
            // the skin and whether a high score was reached.
            SharingManager.ShareScreenshot(ScoreManager.Score);

            SkinPair skinPair = SkinManager.Instance.CurrentSkinPair;
            RushAnalytics.Instance.TrackShare(skinPair, isHighscoreAchieved);
        }

        private void OnBtnRateClick()
        {
            RateUsManager.Instance.OpenRateUsPage();
        }

        private void OnBtnLeaderboardClick()
        {
            _achievementManager.ShowLeaderBoard();
        }

        /// <summary>
        /// isSelected false opens settings and true closes them. The settings button stays
        /// non-interactable until the show or hide callback runs, so it cannot be toggled again
        /// mid-animation. The mask, blocker and free-space overlay fade over 0.5 seconds with
        /// DOTween.
        /// </summary>
        private void OnBtnSettingsClick(bool isSelected)
        {
            _uiManager.LevelStartPopup.btnSettings.interactable = false;
            // The mask takes raycasts only while settings are open.
            _uiManager.LevelStartPopup.SettingsMask.raycastTarget = !isSelected;
            if (!isSelected)
            {
                _uiManager.SettingsPopup.gameObject.SetActive(true);
                _uiManager.SettingsPopup.buttons.BroadcastMessage("SetButtonColor", SendMessageOptions.DontRequireReceiver);
                _uiManager.SettingsPopup.Show(() =>
                {
                    _uiManager.LevelStartPopup.EnableButtons();
                    _uiManager.LevelStartPopup.btnSettings.interactable = true;
                });

                _uiManager.LevelStartPopup.SettingsFreespace.SetActive(true);
                _uiManager.LevelStartPopup.SettingsBlocker.gameObject.SetActive(true);
                _uiManager.LevelStartPopup.SettingsMask.DOFade(1f, 0.5f);
                _uiManager.LevelStartPopup.SettingsBlocker.DOFade(0.7f, 0.5f);
            }
            else
            {
                _uiManager.SettingsPopup.Hide(() =>
                {
                    _uiManager.SettingsPopup.gameObject.SetActive(false);
                    _uiManager.LevelStartPopup.SettingsBlocker.gameObject.SetActive(false);
                    _uiManager.LevelStartPopup.btnSettings.interactable = true;
                    _uiManager.LevelStartPopup.EnableButtons();
                });
                _uiManager.LevelStartPopup.SettingsFreespace.SetActive(false);
                _uiManager.LevelStartPopup.SettingsMask.DOFade(0f, 0.5f);
                _uiManager.LevelStartPopup.SettingsBlocker.DOFade(0f, 0.5f);
            }
        }

        private void OnGameUserAuthentication(bool isAuthenticated)
        {
            var logMessage = "OnGameUserAuthentication isAuthenticated: " + isAuthenticated;
        }

        private void StartGame()
        {
            Input.multiTouchEnabled = true;
            // Some runs start with the enemy hidden for a number of steps that
            // EnemyInvisibilitySchedule supplies.
            if (EnemyInvisibilitySchedule.GetIsEnemyInvisible())
            {
                _gameplayManager.DontShowEnemyInStart(EnemyInvisibilitySchedule.EnemyHiddenStepsCount);
            }
            // The count rises before play, so GetAppDataWithParameters at game over sees it; the
            // first game ever gives 1.
            PlayerPrefsUtils.IncreaseGameplayCount();
            _uiManager.TutorialHint.SetActive(true);

            // The gem text is refreshed from the stored balance even though the gem UI is hidden
            // during normal play; the bonus level shows it.
            _uiManager.GemUI.UpdateGemCountText(ScoreManager.GemsBalance);
            _uiManager.ScoreUI.Show();
            _uiManager.GemAddedUI.Idle();
            _uiManager.GemUI.Hide();
            AdsManager.Instance.CheckBanner();

            ShowTutorial();
        }

        private void ShowTutorial()
        {
            // Either the interactive tutorial runs with score, gem and help UI hidden, or a static
            // hint shows until the first input.
            if (_tutorialManager.IsTutorialTurnToShow())
            {
                _uiManager.TutorialHint.SetActive(false);
                _uiManager.ScoreUI.Hide();
                _uiManager.GemUI.Hide();
                _uiManager.HelpUI.gameObject.SetActive(false);
                _inputManager.IsRectAreaNeed = false;
                _tutorialManager.ShowTutorial();
            }
            else
            {
                _tutorialManager.ShowStaticTutorial();
                _inputManager.InputEvent += OnFirstInput;
                _uiManager.HelpUI.Show(null);
                _inputManager.IsRectAreaNeed = true;
            }
        }

        private void OnFirstInput(InputType inputType)
        {
            // One-shot handler: it removes itself, so only the first input of the run hides the
            // static hint.
            _inputManager.InputEvent -= OnFirstInput;
            _tutorialManager.HideStaticTutorial();
            _uiManager.TutorialHint.SetActive(false);
        }

        private void OnInput(InputType inputType)
        {
            // Copied to a local before the call; the empty default handler means the call cannot
            // hit null.
            var evt = InputEvent;
            evt(inputType);
        }

        private void OnGameOver(int score, int collectedGemCount, bool withDelay)
        {
            // Analytics app data is gathered and input is blocked at once, while the UI part of
            // game over runs in a coroutine.
            Input.multiTouchEnabled = false;
            GetAppDataWithParameters();
            _inputManager.IsInputAllowed = false;
            StartCoroutine(PerformGameOver(score, withDelay));
            RushAnalytics.Instance.TrackGameComplete(score, isHighscoreAchieved, collectedGemCount, SkinManager.Instance.CurrentSkinPair);
        }

        private IEnumerator PerformGameOver(int score, bool withDelay)
        {
            // A delayed game over waits 0.5 seconds of scaled time; otherwise it waits one frame.
            if (withDelay)
            {
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                yield return null;
            }

            // Gems gathered in this run are credited to the store balance only here.
            ScoreManager.GiveCollectedGems(_collectedGemCountInOneGame);

            _adsManager.IncreaseGameplayCount();

            UIManager.Instance.GemAddedUI.ShowGemsAdded();

            ScoreManager.SetScore(score);

            _uiManager.Blocker.SetActive(true);

            // The ad type is chosen once and captured by the popup callback, so the rate-us
            // counter learns whether an interstitial was shown this time.
            AdType adtype = _adsManager.GetAdTypeToShow();
            if (adtype == AdType.Interstitial)
            {
                _adsManager.ShowInterstitialAd(0.8f);
            }

            _uiManager.LevelEndPopup.ShowAnim(() => { RateUsManager.Instance.IncrementGameplayCount(adtype == AdType.Interstitial); });

            _uiManager.LevelEndPopup.gameObject.BroadcastMessage("SetButtonColor", SendMessageOptions.DontRequireReceiver);

            // The best score is submitted to the achievement manager with a callback that does
            // nothing.
            _achievementManager.AddBestScore(ScoreManager.BestScore, (isAddedBestScore) => {});
        }

        private void OnGameScoreChanged(int score)
        {
            // A best score of 0 means no earlier score, so a first game never flags a high score.
            // For example, with a best of 12, a score of 13 sets the flag, and ShowHighscore is
            // called again on each later change above 12.
            if (ScoreManager.BestScore != 0 && score > ScoreManager.BestScore)
            {
                isHighscoreAchieved = true;
                _uiManager.ScoreUI.ShowHighscore();
            }

            _uiManager.ScoreUI.UpdateScoreText(score);
        }

        private void OnRushSaltrDataLoaded()
        {
            // One-shot: it unsubscribes first, so another DataLoaded does not initialize
            // everything twice.
            _rushSaltr.DataLoaded -= OnRushSaltrDataLoaded;

            // Skins are initialized before the ordered skin pairs are read on the next line.
            SkinManager.Instance.Init();
            List<SkinPair> skinPairs = SkinPairs.Instance.GetOrderedSkinPairs();

            GameObject bugsnag = GameObject.Find("Bugsnag");
            if (bugsnag != null)
            {
                bugsnag.SetActive(!GameSettings.IsBugsnagDisabled);
            }

            SoomlaScript.Instance.Init();
            _adsManager.Init();
            _gameplayManager.Init();
            // The tutorial manager receives the gameplay manager, so gameplay is initialized
            // first.
            _tutorialManager.Init(_gameplayManager);

            if (_isLevelStartPopupShown)
            {
                // On the first load in this process the splash is destroyed. A player with no
                // finished gameplays skips the popup and starts at once through the same handler
                // as a free-space tap. Later loads show the popup, and its listeners are attached
                // only when the show animation completes.
                if (_isNewRun)
                {
                    _isNewRun = false;
                    _uiManager.Splash.UnloadSpriteAndDestroy();
                    if (PlayerPrefsUtils.GetTotalGameplaysCount() == 0)
                    {
                        OnLevelStartPopupBtnFreeSpaceClick();
                    }
                    else
                    {
                        _uiManager.LevelStartPopup.ShowFastWithAnim(delegate { InitLevelStartPopupListeners(); });
                    }
                }
                else
                {
                    _uiManager.LevelStartPopup.Show(delegate { InitLevelStartPopupListeners(); });
                }

                _uiManager.Loading.Hide(() => { _uiManager.Loading.gameObject.SetActive(false); });

                // Color and theme messages go to the popup's children with DontRequireReceiver, so
                // children without these methods are skipped without error.
                _uiManager.LevelStartPopup.BroadcastMessage("SetColorTheme", false, SendMessageOptions.DontRequireReceiver);
                _uiManager.LevelStartPopup.buttons.BroadcastMessage("SetButtonColor", SendMessageOptions.DontRequireReceiver);
                _uiManager.LevelStartPopup.BroadcastMessage("ChangeColor", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                // The start popup flag is false, as after a plain restart, so play begins at once.
                StartGame();
            }
        }

        //called when UpdateChecker complete checking
        private void OnUpdateCheckComplete(bool isUpdateAvailable)
        {
            // One-shot: the handler detaches itself before it shows the dialog.
            _updateChecker.CheckCompleteEvent -= OnUpdateCheckComplete;

            if (isUpdateAvailable)
            {
                // The dialog has one "Update" button, and its result opens the checker's TrackUrl.
                NativeDialogs.Instance.ShowMessageBox("Update Available", "New version of game is now available",
                    new[] {"Update"}, false, delegate(string result)
                    {
                        Application.OpenURL(_updateChecker.TrackUrl);
                    });
            }
        }

        /// <summary>
        /// Overwrites the gem count for this game, which PerformGameOver later credits.
        /// </summary>
        public void SetCollectedGemCountInOneGame(int count)
        {
            _collectedGemCountInOneGame = count;
        }

        /// <summary>
        /// The event carries the source's gem total, which replaces the stored count. The on-screen
        /// counters instead grow by 1 per event on the main level and by 3 in the bonus level, so
        /// three bonus pickups add 9 to the display.
        /// </summary>
        private void OnGemCountChanged(int gemCount)
        {
            _collectedGemCountInOneGame = gemCount;
            int multiple = 1;
            if (isInBonusLevel)
            {
                multiple = 3;
            }
            _uiManager.GemUI.AddGemCountText(multiple);
            _uiManager.GemAddedUI.AddCount(multiple);
        }


        /// <summary>
        /// App data goes out on the first gameplay and on every multiple of GetAppDataInterval.
        /// With an interval of 10, for example, counts 1, 10 and 20 send and 2 through 9 do not.
        /// </summary>
        private void GetAppDataWithParameters()
        {
            int gameplayCount = PlayerPrefsUtils.GetTotalGameplaysCount();
            if (gameplayCount == 1 || gameplayCount % GameSettings.GetAppDataInterval == 0)
            {
                Dictionary<string, object> eventParameters = new Dictionary<string, object>();
                eventParameters["GamplayCount"] = gameplayCount;
                eventParameters["CurrentCharacter"] = SkinManager.Instance.CurrentSkinPairId.ToString();
                eventParameters["Language"] = RushLangManager.GetLanguageCode(RushLangManager.CurrentLanguage);
                eventParameters["UserPaid"] = PlayerPrefs.GetString(IsPaidUserToken, "false");
                eventParameters["CharactersUnlocked"] = SkinManager.Instance.UnlockedSkinPairIds.Count.ToString();
                eventParameters["CharactersToUnlock"] = GetLockedSkinsCount().ToString();

                Dictionary<string, object> userProperties = new Dictionary<string, object>();
                // These four user property values are sent exactly as written.
                userProperties["country"] = "locate";
                userProperties["region"] = "locate";
                userProperties["city"] = "locate";
                userProperties["location"] = "locate";
                var basicProperties = new JalteVex.Domain.SLTBasicProperties(userProperties);
                basicProperties.AppVersion = JalteVex.SaltrUnity.ApplicationVersion;
                basicProperties.DeviceType = SystemInfo.deviceModel;

                // Event parameters and basic properties go to RushSaltr in one call.
                _rushSaltr.GetAppData(basicProperties, eventParameters);
            }
        }

        #endregion

        #endregion
    }
}
