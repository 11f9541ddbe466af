// The remote-config SDK: RushSaltr reading each settings feature (or falling back to the shipped
// one), and SaltrConnector's start from cache or defaults, its getAppData answers and its calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalteVex;
using JalteVex.Domain;
using JalteVex.Domain.InternalModel;
using JalteVex.Domain.Model;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Welnora.Rush.Utils;
using Xunit;

namespace Rush.Tests.Rules
{
    /// <summary>
    /// Runs RushSaltr and SaltrConnector inside a Game scope and checks what they leave behind: the
    /// static GameSettings fields, EngineHost.Errors, the level pools, files under game.Dir and the
    /// requests a LocalHttp server recorded. The settings tests cache app data first and only then
    /// call LoadLevels, and the asserted GameSettings values are what that load produced. The
    /// connector tests share one setup, Connector, which points the API address at a LocalHttp
    /// server or at nothing, defines three default features and calls Init. Answer serves either a
    /// level file or the fixed AppDataAnswer, and results that arrive later are polled with
    /// game.WaitFor.
    /// </summary>
    public class SaltrTests
    {
        /// <summary>
        /// Each call adds a new RushSaltr component on a new GameObject and loads; callers assert
        /// on GameSettings straight after it returns, so the values they check are in place by
        /// then.
        /// </summary>
        static RushSaltr LoadLevels()
        {
            RushSaltr saltr = new GameObject("RushSaltr").AddComponent<RushSaltr>();
            saltr.LoadLevels();
            return saltr;
        }

        /// <summary>
        /// Renders with the invariant culture and recurses into nested arrays, so a jagged array
        /// loses its grouping: {{2,3},{4,6}} becomes "2,3,4,6", and 0.15 prints as "0.15" even
        /// under fr-FR.
        /// </summary>
        static string Csv(object value)
        {
            return value is Array array ? string.Join(",", array.Cast<object>().Select(v => v is Array a ? Csv(a) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))
                : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a public static GameSettings field by name through reflection; an unknown name
        /// makes GetField return null, and the GetValue call then throws.
        /// </summary>
        static string Setting(string field)
        {
            return Csv(typeof(GameSettings).GetField(field).GetValue(null));
        }

        // Decimals in the data have a dot also where the device's culture writes a comma.
        [Theory]
        [InlineData("")]
        [InlineData("fr-FR")]
        public void EverySettingsFeatureIsReadIntoTheGameSettings(string culture)
        {
            // The Game starts with TotalGameplaysCount at 3, and the enemy group asserted below
            // depends on that count.
            using (var game = new Game("\"TotalGameplaysCount\":\"i:3\""))
            {
                // Set inside the Game scope so that the load below runs under it; the empty name
                // gives the invariant culture.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(culture);
                // Each pair is a feature token and its properties. '2|4' is a pipe list and
                // '2-3|4-6' is a list of hyphen ranges, which is why SliderSchedule comes back as
                // 2,3,4,6 after Csv.
                game.CacheAppData(
                    ("GameSettings", "{'GemDensity':{'BoardSchedule':'2|4','GemCount':'6|8'},'SliderSchedule':'2-3|4-6'}"),
                    ("LanguageSettings", "{'LanguageOrder':{'Spanish':0,'English':1}}"),
                    ("LevelSettings", "{'LevelAvailability':{'Gameplay':'0|20','PackIndex':'0|1'}}"),
                    ("CommonSettings", "{'CommonSettings':{'ShowRateUsAfterPlayCount':7,'GetAppDataInterval':0,'BugSnagDisabled':true,'BannerDisabled':false},"
                    + "'LevelPoolsSettings':{'SlowDevicePoolSize':11,'SlowDeviceLevelsPerLoad':5,'FastDevicePoolSize':31,'FastDeviceLevelsPerLoad':12}}"),
                    ("EnemySettings", "{'GameplayMappings':{'Schedule':'1|5','SettingGroups':'Fast|Slow'},"
                    + "'Fast':{'Schedule':'1','JumpDurations':'0.5','Delays':'0.5','MaxDistances':'1'},"
                    + "'Slow':{'Schedule':'10|20','JumpDurations':'0.15|0.25','Delays':'0.3|0.4','MaxDistances':'7|6'},"
                    + "'InvisibilityMapping':{'Schedule':'3|1','ShowAfterScore':'40|20'}}"),
                    ("NoAds", "{'IAP':'x.noads'}"),
                    ("RewardedVideo", "{'Frequency':6,'GemCount':40}"),
                    ("GemPacks", "{'Pack1':{'Pack1_IAP':'p1','Amount':100},'Pack2':{'Pack2_IAP':'p2','Amount':200,'DiscountPercent':10},"
                    + "'Pack3':{'Pack3_IAP':'p3','Amount':300,'DiscountPercent':'20.5'}}"),
                    ("ThemeSettings", "{'ThemesVisibility':{'0':true,'3':false},'CustomColors':{'0':'#000000'}}"),
                    ("Heroes", "{'DroidApple':{'Index':0,'Status':'Normal'}}"),
                    ("BonusSettings", "{'PipeDensity':{'GameplaySchedule':'2|4','PipeBoards':'0-1|1-3'}}"));

                LoadLevels();

                // Every section above is well formed, so none is reported as failing.
                Assert.Empty(EngineHost.Errors);
                Assert.Equal("2,4|6,8|2,3,4,6", Setting("GemDensityBoardSchedule") + "|" + Setting("GemDensityGemCountPerBoard") + "|" + Setting("SliderSchedule"));
                // The dictionary's own order is not relied on: sorting by value puts Spanish (0)
                // before English (1).
                Assert.Equal("Spanish,English", string.Join(",", GameSettings.LanguageOrderDictionary.OrderBy(p => Convert.ToInt32(p.Value)).Select(p => p.Key)));
                Assert.Equal("0,20|0,1", Setting("LevelAvailabilityGamePlaySchedule") + "|" + Setting("LevelAvailabilityPackIndexSchedule"));
                // An interval of 0 falls back to 10.
                Assert.Equal("7,10,True,False,11,5,31,12", string.Join(",", new[] { "ShowRateUsAfterPlayCount", "GetAppDataInterval", "IsBugsnagDisabled",
                    "IsBannersAdsDisabledForSlowDevices", "SlowDevicePoolSize", "SlowDeviceLevelsPerLoad", "FastDevicePoolSize", "FastDeviceLevelsPerLoad" }.Select(Setting)));
                // Three plays: the second group of the schedule 1|5.
                Assert.Equal("10,20|0.15,0.25|0.3,0.4|7,6|3,1|40,20", string.Join("|", new[] { "ChasingAccelerationSchedule", "ChasingAnimDurationList",
                    "ChasingDelayList", "EnemyDistanceList", "EnemyInvisibilitySchedule", "EnemyInvisibilityShowAfterScores" }.Select(Setting)));
                Assert.Equal("x.noads|6|40", Setting("NoAdsProductId") + "|" + Setting("RewardedVideoFrequency") + "|" + Setting("RewardedVideoGemCount"));
                // Pack1 has no DiscountPercent, so only packs 2 and 3 set a discount; Pack3's
                // discount is written as the string '20.5' and must print as 20.5 in both
                // cultures.
                Assert.Equal("p1,100,p2,200,10,p3,300,20.5", string.Join(",", new[] { "GemPack1Iap", "GemPack1Ammount", "GemPack2Iap", "GemPack2Ammount",
                    "BuyGemsSaveSecondItemsPercent", "GemPack3Iap", "GemPack3Ammount", "BuyGemsSaveThirdItemsPercent" }.Select(Setting)));
                // The false entry for theme 3 is kept too, and the keys stay strings.
                Assert.Equal(new[] { "0", "3" }, GameSettings.ThemesVisibility.Keys);
                Assert.Equal("#000000", GameSettings.CustomColors["0"]);
                Assert.Equal(new[] { "DroidApple" }, GameSettings.Heroes.Keys);
                // '0-1|1-3' flattens to 0,1,1,3.
                Assert.Equal("2,4|0,1,1,3", Setting("PipeSchedule") + "|" + Setting("PipeBoards"));
            }
        }

        /// <summary>
        /// The first case is broken, because a fractional Frequency fails validation; the second is
        /// missing, with null properties. Either way the field must hold the value the game has
        /// without remote data.
        /// </summary>
        [Theory]
        [InlineData("RewardedVideo", "{'Frequency':2.5,'GemCount':40}", "RewardedVideoGemCount", "25")]
        [InlineData("NoAds", null, "NoAdsProductId", "com.example.versus.noads")]
        public void ABrokenOrMissingFeatureFallsBackToTheShippedOne(string token, string properties, string field, string shipped)
        {
            using (var game = new Game())
            {
                game.CacheAppData((token, properties));

                LoadLevels();

                Assert.Equal(shipped, Setting(field));
                // Only the broken case reports a ValidationFailed error; the missing one falls
                // back without a report.
                Assert.Equal(properties == null ? 0 : 1, EngineHost.Errors.Count(e => e.Contains("ValidationFailed")));
            }
        }

        /// <summary>
        /// The counts are taken inside the DataLoaded handler, so they show what the providers hold
        /// when the event fires.
        /// </summary>
        [Fact]
        public void LoadLevelsFillsBothPoolsBeforeDataLoaded()
        {
            using (new Game())
            {
                RushSaltr saltr = new GameObject("RushSaltr").AddComponent<RushSaltr>();
                int mainLevels = -1, bonusLevels = -1;
                saltr.DataLoaded += () =>
                {
                    // A main level counts only if its content has at least one board; a bonus
                    // level only needs content.
                    mainLevels = saltr.GetLevelProvider(false).LoadedLevelsPool.Count(l => l.Content != null && l.Content.MatrixBoards.Count > 0);
                    bonusLevels = saltr.GetLevelProvider(true).LoadedLevelsPool.Count(l => l.Content != null);
                };

                saltr.LoadLevels();

                // A count still at -1 would mean DataLoaded never fired.
                Assert.Equal(4, mainLevels);
                Assert.Equal(1, bonusLevels);
            }
        }

        [Fact]
        public void RushSaltrAndItsLevelPoolsLiveAcrossMainLoads()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.StartRun();
                RushSaltr saltr = RushSaltr.Instance;
                // Copied with ToList so the first batch survives later changes to the live pool.
                List<SLTLevel> first = saltr.GetLevelProvider(false).LoadedLevelsPool.ToList();
                Assert.Equal(4, first.Count);

                // A replay loads Main again: the same component, its pool grows with the newest first.
                game.Die();
                game.ClickWhenShown("UIManager/LevelEndPopup/FreeSpace");
                game.StartRun();
                // Same instance, and only one RushSaltr among all objects including inactive ones,
                // so the replay created no second component.
                Assert.Same(saltr, RushSaltr.Instance);
                Assert.Single(Resources.FindObjectsOfTypeAll<RushSaltr>());
                List<SLTLevel> pool = saltr.GetLevelProvider(false).LoadedLevelsPool;
                Assert.Equal(8, pool.Count);
                // 4 new plus 4 old gives 8, and the first batch now sits at the end.
                Assert.Equal(first, pool.Skip(4));

                // Up to the pool's limit of 10, the oldest dropped.
                game.Die();
                game.ClickWhenShown("UIManager/LevelEndPopup/FreeSpace");
                game.StartRun();
                // 12 would exceed 10, so the two oldest go; with newest first, first[3] is the
                // oldest of all.
                Assert.Equal(10, pool.Count);
                Assert.DoesNotContain(first[3], pool);
            }
        }

        [Fact]
        public void BoardSequencesKeepOnlyThoseOfExistingBoards()
        {
            using (new Game())
            {
                RushSaltr saltr = new GameObject("RushSaltr").AddComponent<RushSaltr>();
                var content = new SLTLevelContent
                {
                    PropertyObjects = new Dictionary<string, Dictionary<string, object>>
                    {
                        ["Sequences"] = new Dictionary<string, object> { ["s1"] = "a|b|a", ["s2"] = "a|zz" }
                    }
                };
                content.MatrixBoards["a"] = null;
                content.MatrixBoards["b"] = null;

                // s1 names only existing boards and keeps its repeat; s2 names zz and is dropped
                // whole, not trimmed.
                Dictionary<string, List<string>> sequences = saltr.GetBoardSequences(content);

                Assert.Equal(new[] { "s1" }, sequences.Keys);
                Assert.Equal(new[] { "a", "b", "a" }, sequences["s1"]);
                // Content without a Sequences property gives null, not an empty dictionary.
                Assert.Null(saltr.GetBoardSequences(new SLTLevelContent()));
            }
        }

        // ---- SaltrConnector ----

        const string AppDataAnswer = "{'response':[{'success':true,'features':["
            + "{'token':'Keep','version':'1','type':'Generic','properties':{'a':1}},"
            + "{'token':'New','version':'2','type':'Generic','properties':{'b':2}},"
            + "{'token':'Levels','version':'3','type':'LevelCollection','properties':{'levels':[{'globalIndex':0,'localIndex':0,'packIndex':0,'version':'3','contentUrl':'levels/0.json'}]}}],"
            + "'experiments':[{'token':'Exp','partition':'B'}]}]}";

        /// <summary>
        /// Properties go through ValidatorTests.Parse so single quotes work; levels switches the
        /// type to LevelCollection.
        /// </summary>
        static SLTInternalFeature Feature(string token, string version = "1", bool required = false, string properties = "{}", bool levels = false)
        {
            return new SLTInternalFeature
            {
                Token = token, Version = version, IsRequired = required, Properties = ValidatorTests.Parse(properties),
                Type = levels ? SLTFeatureType.LevelCollection : SLTFeatureType.Generic
            };
        }

        /// <summary>
        /// A null server clears JALTEVEX_API_URL for the no-server case. SaltrUnity is created
        /// before the connector, and the heartbeat test later uses SaltrUnity.Instance. The
        /// defaults are Keep at version 1, Old, and a required level collection Coll, all defined
        /// before Init.
        /// </summary>
        static SaltrConnector Connector(Game game, LocalHttp server)
        {
            game.SetEnv("JALTEVEX_API_URL", server == null ? null : server.Url + "api");
            new GameObject("SaltrUnity").AddComponent<SaltrUnity>();
            var connector = new SaltrConnector("key", "device");
            connector.DefineDefaultFeature(Feature("Keep", "1", false, "{'a':0}"));
            connector.DefineDefaultFeature(Feature("Old"));
            connector.DefineDefaultFeature(Feature("Coll", "1", true, "{'levels':[{'globalIndex':0,'version':'1'}]}", true));
            connector.Init();
            return connector;
        }

        /// <summary>
        /// The level file path gets a version-3 level with no boards; every other path gets
        /// AppDataAnswer.
        /// </summary>
        static string Answer(string path, string body)
        {
            return (path == "/levels/0.json" ? "{'version':'3','boards':{}}" : AppDataAnswer).Replace('\'', '"');
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InitTakesTheCachedAppDataElseTheDefaults(bool cached)
        {
            using (var game = new Game())
            {
                if (cached)
                {
                    // This is the same app_data.json that GetAppData writes later, and it has to
                    // exist before Connector calls Init.
                    Directory.CreateDirectory(Path.Combine(game.Dir, "JalteVex"));
                    File.WriteAllText(Path.Combine(game.Dir, "JalteVex", "app_data.json"),
                        "{'features':[{'token':'Cached','version':'1','type':'Generic','properties':{}}],'experiments':[{'token':'E','partition':'B'}]}".Replace('\'', '"'));
                }

                SaltrConnector connector = Connector(game, null);

                // With a cache nothing from the defaults is active: Keep, Old and Coll are all
                // absent.
                Assert.Equal(cached ? new[] { "Cached" } : new[] { "Keep", "Old" }, connector.ActiveFeatures.Keys.OrderBy(k => k));
                Assert.Equal(cached ? new string[0] : new[] { "Coll" }, connector.ActiveGameLevelsFeatures.Keys);
                Assert.Equal(cached ? new[] { "E/B" } : new string[0], connector.Experiments.Select(e => e.Token + "/" + e.Partition));
                // Assert.Throws matches the exact type, so a null device id must throw a plain
                // Exception.
                Assert.Throws<Exception>(() => new SaltrConnector("key", null).Init());
            }
        }

        [Fact]
        public void GetAppDataReplacesFeaturesAndExperimentsAndUpdatesTheCache()
        {
            using (var game = new Game())
            using (var server = new LocalHttp(Answer))
            {
                SaltrConnector connector = Connector(game, server);
                // Captured before the refresh for the Assert.Same check below.
                SLTFeature keep = connector.ActiveFeatures["Keep"];
                int successes = 0, failures = 0;
                connector.GetAppDataSuccess += d => successes++;
                connector.GetAppDataFail += e => failures++;

                connector.GetAppData(new SLTBasicProperties(), new Dictionary<string, object> { ["GamplayCount"] = 1 });
                // A second request before the answer is refused.
                string refused = null;
                // Added after the first request, so this handler sees only the refusal; the first
                // request itself succeeds, so failures ends at 1.
                connector.GetAppDataFail += e => refused = e.Message;
                connector.GetAppData();
                Assert.Contains("Previous load is not complete", refused);

                Assert.True(game.WaitFor(() => successes > 0));
                Assert.Equal(1, failures);
                // Each entry is the path followed by the body, so the body text is searched here.
                Assert.Contains("\"action\":\"getAppData\"", server.Requests[0]);
                Assert.Contains("GamplayCount", server.Requests[0]);
                // Same version: the same feature object; gone from the answer: dropped.
                Assert.Same(keep, connector.ActiveFeatures["Keep"]);
                Assert.Equal(new[] { "Keep", "New" }, connector.ActiveFeatures.Keys.OrderBy(k => k));
                Assert.Equal(new[] { "Exp" }, connector.Experiments.Select(e => e.Token));
                // A required default collection still answers; the new one has its levels.
                Assert.Single(connector.GetGameFeatureLevels("Coll"));
                Assert.Equal("3", connector.GetGameFeatureLevels("Levels")[0].Version);

                // The cache and the changed level content are written in the background.
                string cache = Path.Combine(game.Dir, "JalteVex", "app_data.json");
                string level = Path.Combine(game.Dir, "JalteVex", "levels", "Levels", "0.json");
                Func<string, string> read = f => File.Exists(f) ? File.ReadAllText(f) : "";
                Assert.True(game.WaitFor(() => read(cache).Contains("New") && read(level).Contains("\"3\""), 5));

                // Content asked without the cache for a level the answer no longer holds: the cached one.
                var gone = new SLTLevel { GlobalIndex = 1, Version = "3" };
                SLTLevel served = null;
                connector.LoadLevelContentSuccess += l => served = l;
                connector.LoadLevelContent("Levels", gone, false);
                Assert.True(game.WaitFor(() => served != null, 5));
                // The success event hands back the very level object that was asked for.
                Assert.Same(gone, served);
                Assert.Empty(EngineHost.Errors);
            }
        }

        /// <summary>
        /// The cases are a refusal with the server's message, a response without a success flag,
        /// and an HTTP 500, which LocalHttp sends for any text beginning with "500".
        /// </summary>
        [Theory]
        [InlineData("{'response':[{'success':false,'error':{'message':'bad key'}}]}", "bad key")]
        [InlineData("{'response':[{'features':[]}]}", null)]
        [InlineData("500 boom", "500")]
        public void AFailedGetAppDataKeepsTheActiveFeatures(string answer, string message)
        {
            using (var game = new Game())
            using (var server = new LocalHttp((p, b) => answer.Replace('\'', '"')))
            {
                SaltrConnector connector = Connector(game, server);
                string failure = null;
                bool succeeded = false;
                connector.GetAppDataFail += e => failure = e.Message;
                connector.GetAppDataSuccess += d => succeeded = true;

                string addFailure = null;
                connector.AddPropertiesFail += e => addFailure = e.Message;

                connector.GetAppData();
                connector.AddProperties(new SLTBasicProperties { AppVersion = "1.0" }, null);

                Assert.True(game.WaitFor(() => failure != null && addFailure != null));
                // Every request gets the same answer, so addProperties fails with the same text.
                Assert.StartsWith((message ?? answer).Replace('\'', '"'), addFailure);
                // The server's own message, else the answer itself.
                Assert.StartsWith((message ?? answer).Replace('\'', '"'), failure);
                Assert.False(succeeded);
                Assert.Equal(new[] { "Keep", "Old" }, connector.ActiveFeatures.Keys.OrderBy(k => k));
                // Gives any cache write done in the background time to land before the file's
                // absence is checked.
                game.Wait(0.2f);
                Assert.False(File.Exists(Path.Combine(game.Dir, "JalteVex", "app_data.json")));
            }
        }

        [Theory]
        [InlineData("level-pack_1.a", true)]
        [InlineData("my token", false)]
        public void DefaultFeatureTokensAreWordCharactersHyphenAndDot(string token, bool defined)
        {
            using (new Game())
            {
                var connector = new SaltrConnector("key", "device");
                connector.DefineDefaultFeature(Feature(token));
                // The L token is a level collection, so it may appear only among the level
                // defaults; "my token" has a space, so neither is defined.
                connector.DefineDefaultFeature(Feature(token + "L", "1", false, "{'levels':[]}", true));

                Assert.Equal(defined, connector.DefaultFeatures.ContainsKey(token));
                Assert.Equal(defined, connector.DefaultGameLevelsFeatures.ContainsKey(token + "L"));
                Assert.False(connector.DefaultFeatures.ContainsKey(token + "L"));
            }
        }

        [Fact]
        public void AddPropertiesAndTheHeartbeatReachTheServer()
        {
            int beats = 0;
            using (var game = new Game())
            using (var server = new LocalHttp((p, b) => b.Contains("heartbeat") && ++beats > 1 ? "{\"response\":[{\"success\":false}]}" : "{\"response\":[{\"success\":true}]}"))
            {
                SaltrConnector connector = Connector(game, server);
                bool added = false;
                connector.AddPropertiesSuccess += () => added = true;

                // Two calls are made, but only one addProperties request is counted below.
                connector.AddProperties(null, null);
                connector.AddProperties(new SLTBasicProperties { AppVersion = "1.0" }, null);
                Assert.True(game.WaitFor(() => added));
                Assert.Equal(1, server.Count("addProperties"));

                // Beats every second until the server stops acknowledging them (the second); the
                // frames run in real time too, so the answers come back between beats.
                SaltrUnity.Instance.StartCoroutine(connector.StartHeartBeat(1));
                // A condition that is never true just waits out the full 8 seconds.
                game.WaitFor(() => false, 8f);
                int sent = server.Count("heartbeat");
                // The range allows for timing.
                Assert.InRange(sent, 2, 4);
                game.WaitFor(() => false, 3f);
                // Three seconds later the count has not grown: the beats stopped.
                Assert.Equal(sent, server.Count("heartbeat"));
            }
        }
    }
}
