// The popups, purchases, ads and settings around the runs, on the example's
// scenes.
using System.IO;
using System.Linq;
using Assets.Scripts.Soomla;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Rush;
using Welnora.Rush.Managers;
using Welnora.Rush.Skin;
using Welnora.UI;
using Xunit;

namespace Rush.Tests.Jobs
{
    public class MenuJobTests
    {

        /// <summary>
        /// Starts the next run from the level-end popup that a death leaves on screen, by clicking
        /// its free area and then starting the run; callers use it right after Die.
        /// </summary>
        static void Replay(Game game)
        {
            game.ClickWhenShown("UIManager/LevelEndPopup/FreeSpace");
            game.StartRun();
        }

        /// <summary>
        /// Pausing the app mid-run stops game time and keeps the pause popup up even after the app
        /// resumes; the popup's toggles mute sound and music, and its play button brings back both
        /// time and input.
        /// </summary>
        [Fact]
        public void PauseDuringARunAndResumeWithSoundAndMusicToggles()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.StartRun();
                game.Tap(InputType.Right);

                // One frame after the pause message, the run must already be stopped: timeScale is
                // 0 and the pause popup is shown.
                EngineHost.SendApplicationPause(true);
                EngineHost.Frame();
                Assert.Equal(0f, Time.timeScale);
                Assert.True(Game.Shown("UIManager/PausePopup"));
                EngineHost.SendApplicationPause(false);
                game.Wait(1f);
                Assert.True(Game.Shown("UIManager/PausePopup"), "resuming the app does not resume the run");

                // A single click on each toggle is expected to leave both sound and music muted.
                game.Click("UIManager/PausePopup/Buttons/BtnSounds/Button");
                game.Click("UIManager/PausePopup/Buttons/BtnMusic/Button");
                Assert.True(AudioPlayer.SoundMute);
                Assert.True(AudioPlayer.MusicMute);
                game.Click("UIManager/PausePopup/Buttons/BtnPlay/Button");
                Assert.Equal(1f, Time.timeScale);
                Assert.False(Game.Shown("UIManager/PausePopup"));

                // Only the log written after this point is searched, so step sounds from the hop
                // before the pause cannot count; a hop one row up with no "Sound: Step" line shows
                // that input works and the mute holds.
                int row = Game.Hero.Row;
                string log = game.Log;
                game.Tap(InputType.Right);
                Assert.Equal(row + 1, Game.Hero.Row);
                Assert.DoesNotContain("Sound: Step", game.Log.Substring(log.Length));
            }
        }

        /// <summary>
        /// Finds the preview page of the pair by SkinPair.Id (First throws if the pair has no page)
        /// and then its named button. The assertion matters because onClick.Invoke fires even on a
        /// hidden or non-interactable button, so without it the test could press a button a player
        /// cannot.
        /// </summary>
        static Button PreviewButton(SkinPairID pair, string name)
        {
            SkinViewItem page = Game.Find("UIManager/SkinPreviewPopup/AnimatablePart/Panel/Content").GetComponentsInChildren<SkinViewItem>()
                .First(p => p.SkinPair.Id == pair);
            Button button = page.transform.Find("Buttons/" + name).GetComponent<Button>();
            Assert.True(button.gameObject.activeInHierarchy && button.interactable, name + " of " + pair + " is not on screen");
            return button;
        }

        /// <summary>
        /// Opens the pair's preview by invoking the button of its entry in the skin list, waits
        /// until the preview content shows, then waits another second before the caller reaches the
        /// preview's buttons.
        /// </summary>
        static void OpenPreviewOf(Game game, SkinPairID pair)
        {
            SkinPairUI item = Game.Find("UIManager/SkinPopup/Panel/Content").GetComponentsInChildren<SkinPairUI>().First(i => i._skinpair.Id == pair);
            item.transform.Find("Button").GetComponent<Button>().onClick.Invoke();
            Assert.True(game.WaitFor(() => Game.Shown("UIManager/SkinPreviewPopup/AnimatablePart/Panel/Content")));
            game.Wait(1f);
        }

        /// <summary>
        /// With 150 gems, buying one pair spends 100, while a pair priced above the remaining 50
        /// opens the gem shop and leaves both the lock and the balance alone; the unlocked pair can
        /// then be played and is saved as the current skin.
        /// </summary>
        [Fact]
        public void SkinsUnlockWithGemsAndTooFewGemsOpenTheGemShop()
        {
            // The added text sets the gem balance with the same "i:" prefix under which
            // PlayerPrefs stores ints.
            using (var game = new Game(Game.Seasoned + ",\"soomla.balance.currency_gems\":\"i:150\""))
            {
                game.Launch();
                game.ToTitle();
                game.ClickWhenShown("UIManager/LevelStartPopup/Buttons/BtnSkins/Button");
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/SkinPopup")));
                game.Wait(1f);

                // BottleCactus costs 100 of the 150 gems.
                OpenPreviewOf(game, SkinPairID.BottleCactus);
                PreviewButton(SkinPairID.BottleCactus, "BtnBuy").onClick.Invoke();
                game.Wait(1f);
                // After the purchase, the pair is unlocked, the balance is down to 50, and the
                // unlock has been logged as an analytics event.
                Assert.False(SkinManager.Instance.IsLocked(SkinPairID.BottleCactus));
                Assert.Equal(50, SoomlaScript.Instance.GetGemBalance());
                Assert.Contains("[Analytics] SkinPairUnlock", game.Log);

                // LeoOscar costs 200: the gem shop opens instead.
                game.ClickWhenShown("UIManager/SkinPreviewPopup/AnimatablePart/BtnClose");
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/SkinPopup")));
                game.Wait(1f);
                OpenPreviewOf(game, SkinPairID.LeoOscar);
                PreviewButton(SkinPairID.LeoOscar, "BtnBuy").onClick.Invoke();
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/BuyGemsPopup")));
                // Opening the shop must neither unlock the pair nor take gems, so the balance
                // stays at 50.
                Assert.True(SkinManager.Instance.IsLocked(SkinPairID.LeoOscar));
                Assert.Equal(50, SoomlaScript.Instance.GetGemBalance());

                // Back in the preview, play with the unlocked pair.
                game.ClickWhenShown("UIManager/BuyGemsPopup/Buttons/BtnBack/Button");
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/SkinPreviewPopup/AnimatablePart/Panel/Content")));
                game.Wait(1f);
                game.ClickWhenShown("UIManager/SkinPreviewPopup/AnimatablePart/BtnClose");
                game.Wait(1f);
                OpenPreviewOf(game, SkinPairID.BottleCactus);
                // BtnPlay starts a run with the pair; the current skin is checked both in
                // SkinManager and in PlayerPrefs, where it is kept as the enum's int value.
                PreviewButton(SkinPairID.BottleCactus, "BtnPlay").onClick.Invoke();
                Assert.True(game.WaitFor(() => Game.Playing, 5));
                Assert.Equal(SkinPairID.BottleCactus, SkinManager.Instance.CurrentSkinPairId);
                Assert.Equal((int)SkinPairID.BottleCactus, PlayerPrefs.GetInt(SkinManager.CurrentSkinKey));
            }
        }

        /// <summary>
        /// Gem and no-ads purchases end unpaid and change nothing, and restoring finds nothing; no
        /// Debug.LogError or logged exception may occur along the way, since those calls are what
        /// fill EngineHost.Errors.
        /// </summary>
        [Fact]
        public void GemShopAndNoAdsAreAnsweredUnpaidAndRestoreFindsNothing()
        {
            using (var game = new Game(Game.Seasoned + ",\"soomla.balance.currency_gems\":\"i:10\""))
            {
                game.Launch();
                game.ToTitle();
                game.ClickWhenShown("UIManager/LevelStartPopup/Buttons/BtnSkins/Button");
                game.ClickWhenShown("UIManager/SkinPopup/Buttons/BtnPlus/Button");
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/BuyGemsPopup/Packs/Pack1/Button")));
                game.Wait(1f);

                game.Click("UIManager/BuyGemsPopup/Packs/Pack1/Button");
                game.Wait(1f);
                Assert.Contains("Billing: purchase of com.example.versus.gempack1 not paid", game.Log);
                // Because the purchase was unpaid, the seeded 10 gems are left as they were.
                Assert.Equal(10, SoomlaScript.Instance.GetGemBalance());
                game.ClickWhenShown("UIManager/BuyGemsPopup/Buttons/BtnBack/Button");
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/SkinPopup")));
                game.ClickWhenShown("UIManager/SkinPopup/Buttons/BtnBack/Button");

                // No ads and restore, from the settings panel.
                game.ClickWhenShown("UIManager/LevelStartPopup/Buttons/BtnSettings/Button");
                game.ClickWhenShown("UIManager/SettingsPopup/Buttons/BtnNoAds/Button");
                game.Wait(1f);
                Assert.Contains("Billing: purchase of com.example.versus.noads not paid", game.Log);
                // The no-ads item is still not bought, so its button must stay interactable for
                // another attempt.
                Assert.False(AdsManager.Instance.IsNoAdsPurchased);
                Assert.True(Game.Find("UIManager/SettingsPopup/Buttons/BtnNoAds/Button").GetComponent<Button>().interactable);
                // Restore runs while the no-ads flag is false, and after finding nothing to
                // restore, the flag must still be false.
                game.Click("UIManager/SettingsPopup/Buttons/BtnIAP/Button");
                Assert.Contains("restore transactions: nothing to restore", game.Log);
                Assert.False(AdsManager.Instance.IsNoAdsPurchased);
                Assert.Empty(EngineHost.Errors);
            }
        }

        /// <summary>
        /// With a rewarded video offered after every run, run ends alternate: first an offer, then
        /// an interstitial when the offer was skipped, then an offer again, whose video adds 30
        /// gems.
        /// </summary>
        [Fact]
        public void RewardedVideoAndInterstitialTakeTurnsAndTheBannerShows()
        {
            using (var game = new Game(Game.Seasoned))
            {
                // A rewarded video offered after every run, an interstitial in the slot after it.
                game.CacheAppData(("RewardedVideo", "{'Frequency':1,'GemCount':30}"));
                game.Launch();
                game.StartRun();
                game.Die();
                Assert.True(Game.Shown("UIManager/LevelEndPopup/Buttons/BtnWatchAd/Button"));

                // Not watched: the next end shows an interstitial.
                Replay(game);
                Assert.Contains("Heyzap: banner shown", game.Log);
                game.Die();
                Assert.Contains("Heyzap: interstitial ad shown", game.Log);
                Assert.False(Game.Shown("UIManager/LevelEndPopup/Buttons/BtnWatchAd"));

                // Watched: the gems.
                Replay(game);
                game.Die();
                // The balance is read after the death, so only the video's 30 gems separate it
                // from the later value; the gem label must show that same number as text.
                int balance = SoomlaScript.Instance.GetGemBalance();
                game.Click("UIManager/LevelEndPopup/Buttons/BtnWatchAd/Button");
                game.Wait(1f);
                Assert.Contains("Heyzap: incentivized ad shown", game.Log);
                Assert.Equal(balance + 30, SoomlaScript.Instance.GetGemBalance());
                Assert.Equal((balance + 30).ToString(), Game.TextOf("UIManager/GemUI/TxtGemCount"));
                Assert.Contains("[Analytics] VideoAd", game.Log);
            }
        }

        /// <summary>
        /// Picking Spanish switches the language at once, changes the level-end popup's texts, and
        /// survives a restart of the engine.
        /// </summary>
        [Fact]
        public void APickedLanguageChangesTheTextsAndIsKept()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.ToTitle();
                game.ClickWhenShown("UIManager/LevelStartPopup/Buttons/BtnSelectLanguage/Button");
                game.ClickWhenShown("UIManager/LanguagePopup/Languages/Spanish");
                Assert.Equal(Language.Spanish, RushLangManager.CurrentLanguage);
                // The expected text follows Analytics.CustomEvent's "name {key=value, ...}" form,
                // so Language must be the event's first key, with a value that begins with "es".
                Assert.Contains("[Analytics] LanguageChange {Language=es", game.Log);
                game.ClickWhenShown("UIManager/LanguagePopup/Buttons/BtnBack/Button");

                game.StartRun();
                game.Die();
                // Only that the text differs from the English one and is not empty is checked, not
                // the translation itself.
                string spanish = Game.TextOf("UIManager/LevelEndPopup/TxtTapToReplay");
                Assert.NotEqual("TAP TO REPLAY", spanish);
                Assert.False(string.IsNullOrEmpty(spanish));

                // The next launch starts in Spanish.
                EngineHost.Reset();
                EngineHost.PersistentDataPath = game.Dir;
                game.Launch();
                Assert.Equal(Language.Spanish, RushLangManager.CurrentLanguage);
            }
        }

        /// <summary>
        /// The like button pays its gems only once: two clicks give 100 gems in total but open the
        /// page twice; clicking the settings button again closes the panel and leaves that button
        /// interactable.
        /// </summary>
        [Fact]
        public void SettingsPanelOpensClosesAndALikeGivesGemsOnce()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.ToTitle();
                int balance = SoomlaScript.Instance.GetGemBalance();
                game.ClickWhenShown("UIManager/LevelStartPopup/Buttons/BtnSettings/Button");
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/SettingsPopup/BtnLike")));
                game.Wait(1f);

                game.Click("UIManager/SettingsPopup/BtnLike");
                game.Click("UIManager/SettingsPopup/BtnLike");
                Assert.Equal(balance + 100, SoomlaScript.Instance.GetGemBalance());
                // Each click goes through Application.OpenURL, whose stub writes one "OpenURL"
                // line, so exactly two such lines must appear across the whole log.
                Assert.Equal(2, game.Log.Split('\n').Count(l => l.Contains("OpenURL https://www.facebook.com/")));
                Assert.True(Game.Shown("UIManager/SettingsPopup/BtnLike/InfoPanel/TextLiked"));

                game.Click("UIManager/LevelStartPopup/Buttons/BtnSettings/Button");
                Assert.True(game.WaitFor(() => !Game.Shown("UIManager/SettingsPopup")));
                game.Wait(1f);
                Assert.True(Game.Find("UIManager/LevelStartPopup/Buttons/BtnSettings/Button").GetComponent<Button>().interactable);
            }
        }

        /// <summary>
        /// Rating, the leaderboard and score reporting are checked through their logged calls; the
        /// rate prompt comes at the end of a run, and sharing leaves a screenshot in the data
        /// folder.
        /// </summary>
        [Fact]
        public void RateShareAndLeaderboard()
        {
            using (var game = new Game(Game.Seasoned + ",\"RateUsGameplayCount\":\"i:11\""))
            {
                game.Launch();
                game.ToTitle();
                game.ClickWhenShown("UIManager/LevelStartPopup/Buttons/BtnRate/Button");
                Assert.Contains("OpenURL market://details?id=com.example.versusrun", game.Log);
                game.ClickWhenShown("UIManager/LevelStartPopup/Buttons/BtnLeaderboard/Button");
                Assert.Contains("PlayGames: leaderboard", game.Log);

                // The twelfth counted run brings up the rate prompt.
                game.StartRun();
                game.Tap(InputType.Right);
                game.Die();
                // The reported score must be the current ScoreManager.BestScore as read after the
                // death.
                Assert.Contains("PlayGames: score " + ScoreManager.BestScore + " reported", game.Log);
                Assert.Contains("NativeDialogs: [Rate the game]", game.Log);
                // Choosing "Rate now" on the open dialog must return true, and the choice is then
                // reported as a RateUs event.
                Assert.True(NativeDialogs.Answer("Rate now"));
                Assert.Contains("[Analytics] RateUs", game.Log);

                game.Click("UIManager/LevelEndPopup/Buttons/BtnShare/Button");
                game.Wait(0.5f);
                Assert.Contains("NativeShare: ", game.Log);
                Assert.Contains("[Analytics] Share", game.Log);
                // The stub's CaptureScreenshot writes an empty file, so the test only checks that
                // a .png file exists in game.Dir, not what it shows.
                Assert.True(File.Exists(Directory.GetFiles(game.Dir).FirstOrDefault(f => f.EndsWith(".png")) ?? ""));
            }
        }

        /// <summary>
        /// Seeded with six runs and the enemy flag but without Game.Seasoned, the first run shows
        /// the dynamic tutorial; a later run gives the static hint after idle time, and the help
        /// button replays the dynamic one.
        /// </summary>
        [Fact]
        public void TutorialOnTheFirstRunHintLaterAndHelpReplaysIt()
        {
            using (var game = new Game("\"TotalGameplaysCount\":\"i:6\",\"IsEnemyPresented\":\"i:1\""))
            {
                game.Launch();
                game.StartRun();
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/Tutorials/DynamicTutorial")));

                // A wrong side is ignored; the four shown hops finish the tutorial.
                int row = Game.Hero.Row;
                // The first hop the tutorial shows is to the right, so a left tap must leave the
                // row unchanged.
                game.Tap(InputType.Left);
                Assert.Equal(row, Game.Hero.Row);
                foreach (InputType side in new[] { InputType.Right, InputType.Left, InputType.Right, InputType.Left })
                {
                    game.Tap(side);
                    game.Wait(0.3f);
                }
                // Four accepted taps move the hero four rows, and the number of tutorials shown is
                // stored as 1.
                Assert.Equal(row + 4, Game.Hero.Row);
                Assert.Equal(1, PlayerPrefs.GetInt("TutorialShowCount"));
                Assert.True(game.WaitFor(() => !Game.Shown("UIManager/Tutorials/DynamicTutorial"), 2));

                // The next run gets the static hint after three idle seconds, and the help button.
                game.Die();
                Replay(game);
                Assert.True(Game.Shown("UIManager/HelpUI/BtnHelp"));
                // Waiting 3.5 s covers the three idle seconds with half a second to spare.
                game.Wait(3.5f);
                Assert.True(Game.Shown("UIManager/Tutorials/StaticTutorial"));
                game.Click("UIManager/HelpUI/BtnHelp");
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/Tutorials/DynamicTutorial"), 5));
                // Replaying through help sets the stored count back to 0.
                Assert.Equal(0, PlayerPrefs.GetInt("TutorialShowCount"));
            }
        }

        /// <summary>
        /// The theme data hides theme 0 and shows theme 5, and the run must use theme 5 for both
        /// obstacle names and the camera colour; the run's end event carries the score first and
        /// the experiment group last.
        /// </summary>
        [Fact]
        public void TheRunTakesAVisibleThemeAndEventsCarryTheExperiments()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.CacheAppData(("ThemeSettings", "{'ThemesVisibility':{'0':false,'5':true},'CustomColors':{}}"));
                game.Launch();
                game.StartRun();
                Assert.Equal("Obstacle5", ThemeManager.Instance.GetNameByTheme("Obstacle"));
                // The theme list is private, so it is read by reflection; if the field were
                // renamed, GetField would return null and the test would fail with a
                // NullReferenceException.
                var themes = (System.Collections.Generic.List<ThemeSettings>)typeof(ThemeManager)
                    .GetField("_themeSettingsList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ThemeManager.Instance);
                Assert.Equal(themes[5].backgroundColor, Camera.main.backgroundColor);

                game.Die();
                // The pattern requires Score as the first key and Experiment_Default=A as the
                // last, with any keys in between.
                Assert.Matches(@"\[Analytics\] GameComplete \{Score=\d+, .*Experiment_Default=A\}", game.Log);
                Replay(game);
                // The replayed run must keep theme 5.
                Assert.Equal("Obstacle5", ThemeManager.Instance.GetNameByTheme("Obstacle"));
            }
        }

        /// <summary>
        /// P pauses the run as the app does, U does not close the pause popup, and A enters the
        /// bonus level; after leaving through the pipe and replaying, A must open exactly one bonus
        /// level.
        /// </summary>
        [Fact]
        public void DebugKeysEnterThePipeAndPause()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.StartRun();
                game.Tap(InputType.Right);

                game.Key(KeyCode.P);
                Assert.Equal(0f, Time.timeScale);
                Assert.True(Game.Shown("UIManager/PausePopup"));
                game.Key(KeyCode.U);
                Assert.True(Game.Shown("UIManager/PausePopup"), "U resumes only as the app does");
                game.Click("UIManager/PausePopup/Buttons/BtnPlay/Button");

                game.Key(KeyCode.A);
                // Both the bonus flag and the gem display are awaited before the pipe is searched.
                Assert.True(game.WaitFor(() => GameManager.Instance.isInBonusLevel && Game.Shown("UIManager/GemUI"), 5));

                // The bonus level's tutorial hands the keys back once: after a replay, A opens one
                // bonus level.
                Assert.True(game.EnterPipe(), "no way out of the bonus level" + Game.BoardText());
                Assert.True(game.WaitFor(() => Game.Playing && !GameManager.Instance.isInBonusLevel, 5));
                game.Die();
                Replay(game);
                game.Key(KeyCode.A);
                Assert.True(game.WaitFor(() => GameManager.Instance.isInBonusLevel && Game.Shown("UIManager/GemUI"), 5));
                game.Wait(1f);
                // A single BonusGameplayManager under Managers shows that the second entry did not
                // add another copy.
                Assert.Single(GameObject.Find("Managers").GetComponentsInChildren<BonusGameplayManager>());
                Assert.Empty(EngineHost.Errors);
            }
        }
    }
}
