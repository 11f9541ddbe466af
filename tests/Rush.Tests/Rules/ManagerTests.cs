// The managers' own rules: best score, saved skins, the rate prompt's counter, the ad choice and
// the board's ring of sections.
using System.Linq;
using Heyzap;
using UnityEngine;
using Welnora.Rush;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Managers;
using Welnora.Rush.Skin;
using Welnora.Rush.Utils;
using Xunit;

namespace Rush.Tests.Rules
{
    /// <summary>
    /// Each test works on one manager in a new Game, calling it as the game does and checking
    /// PlayerPrefs, log lines and EngineHost.Errors.
    /// </summary>
    public class ManagerTests
    {
        /// <summary>
        /// Starts from whatever best the save holds. A score 5 higher raises both the static
        /// BestScore and the "BestScore" pref, and a later score only 1 higher sets Score alone.
        /// </summary>
        [Fact]
        public void BestScoreIsRaisedAndSavedOnlyByAHigherScore()
        {
            using (new Game())
            {
                int best = ScoreManager.BestScore;

                ScoreManager.SetScore(best + 5);
                Assert.Equal(best + 5, ScoreManager.BestScore);
                Assert.Equal(best + 5, PlayerPrefs.GetInt("BestScore"));

                ScoreManager.SetScore(best + 1);
                Assert.Equal(best + 1, ScoreManager.Score);
                Assert.Equal(best + 5, ScoreManager.BestScore);
                Assert.Equal(best + 5, PlayerPrefs.GetInt("BestScore"));
            }
        }

        /// <summary>
        /// Hops one row at a time up to row 150. After each hop it checks the 20 rows ahead across
        /// all BoardWidth columns, and a failure message carries the cell and the board text.
        /// </summary>
        [Fact]
        public void TheBoardRingKeepsTheViewsAheadOfTheHeroAcrossSections()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.StartRun();
                while (Game.Hero.Row < 150)
                {
                    game.HopRows(1);
                    RushBoardManager board = Game.Board;
                    for (int row = Game.Hero.Row + 1; row <= Game.Hero.Row + 20; row++)
                    {
                        for (int col = 0; col < RushBoardManager.BoardWidth; col++)
                        {
                            var view = board.GetAssetAt(row, col).GetMainView();
                            // && binds tighter than ||, so cells other than obstacle, gem or pipe
                            // pass at once, and those three pass only with their main view active
                            // in the hierarchy.
                            bool shown = view.Value != RushCellType.Obstacle && view.Value != RushCellType.Gem && view.Value != RushCellType.Pipe
                                || view.Key.gameObject.activeInHierarchy;
                            Assert.True(shown, "no view at " + row + ":" + col + Game.BoardText());
                        }
                    }
                }
                Assert.Empty(EngineHost.Errors);
            }
        }

        // The example's skin prefab and a SkinManager, as the game sets them up at each launch.
        static SkinManager LaunchSkins(Game game)
        {
            // Resetting the host and pointing PersistentDataPath back at game.Dir makes each call
            // a new launch over the same save, with a new SkinManager initialised from it.
            EngineHost.Reset();
            EngineHost.PersistentDataPath = game.Dir;
            Example.Scenes.Register();
            Object.Instantiate(Resources.Load("Skins/SkinItemsSD"));
            SkinManager manager = new GameObject("SkinManager").AddComponent<SkinManager>();
            manager.Init();
            return manager;
        }

        /// <summary>
        /// Unlocks and reverses LeoOscar, reverses the locked DevilAngel, then relaunches to see
        /// what the save kept.
        /// </summary>
        [Fact]
        public void SkinsUnlockedAndReversedAreRestoredAtTheNextLaunch()
        {
            using (var game = new Game())
            {
                SkinManager skins = LaunchSkins(game);
                // A first launch owns the first pair only.
                Assert.Equal(SkinPairID.DroidApple, skins.CurrentSkinPairId);
                Assert.Equal(new[] { "DroidApple" }, skins.UnlockedSkinPairIds);

                skins.UnlockSkin(SkinPairID.LeoOscar);
                skins.ReverseSkin(SkinPairID.LeoOscar);
                // A locked pair's reversal is not kept.
                skins.ReverseSkin(SkinPairID.DevilAngel);

                skins = LaunchSkins(game);
                Assert.Equal(new[] { "DroidApple", "LeoOscar" }, skins.UnlockedSkinPairIds);
                Assert.False(skins.IsLocked(SkinPairID.LeoOscar));
                Assert.True(skins.IsLocked(SkinPairID.DevilAngel));
                Assert.True(SkinPairs.Instance.GetSkinPairById(SkinPairID.LeoOscar).IsReversed);
                Assert.False(SkinPairs.Instance.GetSkinPairById(SkinPairID.DevilAngel).IsReversed);
            }
        }

        /// <summary>
        /// The saved "s:" entry holds text that is not JSON. Init reports it, and then not even the
        /// first pair, DroidApple, is unlocked.
        /// </summary>
        [Fact]
        public void ACorruptSkinSaveIsReportedAndUnlocksNothing()
        {
            using (var game = new Game("\"SkinPairsData\":\"s:not json\""))
            {
                SkinManager skins = LaunchSkins(game);

                Assert.Empty(skins.UnlockedSkinPairIds);
                Assert.Contains(EngineHost.Errors, e => e.Contains("Not Valid SkinPairUserDataString"));
            }
        }

        /// <summary>
        /// Loads the language strings before the manager, sets its limit, then runs a frame so the
        /// manager has started before any game is counted.
        /// </summary>
        static RateUsManager StartRateUs(int maxGameplays)
        {
            RushLangManager.Init();
            RateUsManager rateUs = new GameObject("RateUsManager").AddComponent<RateUsManager>();
            rateUs.MaxGameplayCount = maxGameplays;
            EngineHost.Frame();
            return rateUs;
        }

        /// <summary>
        /// Traced with a saved count of 1 and a limit of 3: the first counted game makes 2 and
        /// shows nothing, and the next counted game makes 3 and opens the dialog once, saving
        /// IsShownRateUs as 1. Only "Rate now" opens the store URL.
        /// </summary>
        [Theory]
        [InlineData(false, "Rate now", true)]
        [InlineData(false, "No, thanks", false)]
        [InlineData(true, "Rate now", true)]
        public void RatePromptShowsOnceAfterTheCountedGames(bool interstitialAtTheLastGame, string answer, bool opensStore)
        {
            using (var game = new Game("\"RateUsGameplayCount\":\"i:1\""))
            {
                RateUsManager rateUs = StartRateUs(3);

                rateUs.IncrementGameplayCount(false);
                Assert.DoesNotContain("NativeDialogs: [Rate the game]", game.Log);
                // The game that would prompt is not counted while an interstitial is due.
                if (interstitialAtTheLastGame)
                {
                    rateUs.IncrementGameplayCount(true);
                    Assert.DoesNotContain("NativeDialogs: [Rate the game]", game.Log);
                }
                rateUs.IncrementGameplayCount(false);
                Assert.Contains("NativeDialogs: [Rate the game]", game.Log);
                Assert.Equal(1, PlayerPrefs.GetInt("IsShownRateUs"));

                Assert.True(NativeDialogs.Answer(answer));
                Assert.Equal(opensStore, game.Log.Contains("OpenURL market://details?id=com.example.versusrun"));
                // Nor after a later game of this launch, whatever the answer.
                rateUs.IncrementGameplayCount(false);

                // Never again at a later launch.
                Object.Destroy(rateUs.gameObject);
                EngineHost.Frame();
                // A new manager with a limit of 1 counts a game on top of the saved IsShownRateUs.
                // The single dialog line in the whole log covers both this launch and the extra
                // game above.
                StartRateUs(1).IncrementGameplayCount(false);
                Assert.Single(game.Log.Split('\n'), l => l.Contains("NativeDialogs: [Rate the game]"));
            }
        }

        /// <summary>
        /// Creates the manager and runs one frame so it has started before the first count.
        /// </summary>
        static AdsManager StartAds()
        {
            AdsManager ads = new GameObject("AdsManager").AddComponent<AdsManager>();
            EngineHost.Frame();
            return ads;
        }

        /// <summary>
        /// With RewardedVideoFrequency 3, six counted games give Incentivized at the third,
        /// Interstitial at the fourth and None elsewhere. With NoAds saved, the fourth is None too
        /// while the rewarded slot stays.
        /// </summary>
        [Theory]
        [InlineData(false, "None,None,Incentivized,Interstitial,None,None")]
        [InlineData(true, "None,None,Incentivized,None,None,None")]
        public void AdsAlternateRewardedAndInterstitialSlotsPerFrequency(bool noAds, string choices)
        {
            using (new Game(noAds ? "\"NoAds\":\"s:true\"" : null))
            {
                GameSettings.RewardedVideoFrequency = 3;
                AdsManager ads = StartAds();

                string shown = string.Join(",", Enumerable.Range(0, 6).Select(i =>
                {
                    ads.IncreaseGameplayCount();
                    return ads.GetAdTypeToShow().ToString();
                }));

                Assert.Equal(choices, shown);
            }
        }

        /// <summary>
        /// A saved count of 3 without NoAds shows exactly one banner: none before a game is counted
        /// in this launch, and one across the two later checks made 0.1 seconds apart. A saved
        /// count of 2, or NoAds, shows none.
        /// </summary>
        [Theory]
        [InlineData(3, false, true)]
        [InlineData(2, false, false)]
        [InlineData(3, true, false)]
        public void BannerNeedsAFinishedRunMoreThanTwoPlaysAndNoNoAds(int gameplays, bool noAds, bool shown)
        {
            using (var game = new Game("\"TotalGameplaysCount\":\"i:" + gameplays + "\"" + (noAds ? ",\"NoAds\":\"s:true\"" : "")))
            {
                AdsManager ads = StartAds();
                ads.CheckBanner();
                Assert.DoesNotContain("banner shown", game.Log);

                ads.IncreaseGameplayCount();
                ads.CheckBanner();
                game.Wait(0.1f);
                ads.CheckBanner();

                Assert.Equal(shown ? 1 : 0, game.Log.Split('\n').Count(l => l.Contains("Heyzap: banner shown")));
            }
        }
    }
}
