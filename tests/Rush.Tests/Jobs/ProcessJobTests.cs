// Jobs that need a fresh process, as a phone's new launch: the example run as its own program.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rush.Tests.Jobs
{
    /// <summary>
    /// Each test launches the example as a separate process over a save directory of its own and
    /// reads its printed output. xUnit makes one instance per test, so Dispose deletes only that
    /// test's directories, contents included.
    /// </summary>
    public sealed class ProcessJobTests : System.IDisposable
    {
        readonly List<string> _dirs = new List<string>();

        public void Dispose()
        {
            _dirs.ForEach(d => Directory.Delete(d, true));
        }

        /// <summary>
        /// Records every save directory it makes, with the given prefs text if any, so Dispose can
        /// remove it.
        /// </summary>
        string NewDir(string prefs = null)
        {
            string dir = Game.NewSaveDir(prefs);
            _dirs.Add(dir);
            return dir;
        }

        /// <summary>
        /// Fails on any output line starting with "Error:" or "Exception:"; a line with those words
        /// elsewhere passes.
        /// </summary>
        static void NoErrors(string output)
        {
            Assert.DoesNotContain(output.Split('\n'), l => l.StartsWith("Error:") || l.StartsWith("Exception:"));
        }

        /// <summary>
        /// The same directory is launched twice. The first launch shows the dynamic tutorial and
        /// not the start popup, and the second shows the reverse, so the first launch must leave
        /// its mark in the save.
        /// </summary>
        [Fact]
        public void FirstLaunchStartsARunThenTheTitlePopup()
        {
            string dir = NewDir();

            string first = Processes.RunExample(dir, "wait 1; screen");
            Assert.Contains("UIManager/Tutorials/DynamicTutorial", first);
            Assert.DoesNotContain("UIManager/LevelStartPopup", first);
            NoErrors(first);

            string second = Processes.RunExample(dir, "wait 1; screen");
            Assert.Contains("UIManager/LevelStartPopup", second);
            Assert.DoesNotContain("UIManager/Tutorials/DynamicTutorial", second);
            NoErrors(second);
        }

        [Fact]
        public void TheBestScoreIsKeptOverARelaunch()
        {
            string dir = NewDir(Game.Seasoned);
            // Three taps from the start popup score 3 in the first launch. The second launch, with
            // one tap, shows a score of 1 while the best stays at 3, read back from the save.
            string run = "click UIManager/LevelStartPopup/FreeSpace; wait 1; tap right; tap left; tap right; wait 10; screen";

            string first = Processes.RunExample(dir, run);
            Assert.Contains("TxtScore=\"3\", TxtBestLabel=\"BEST\", TxtBestScore=\"3\"", first);

            string second = Processes.RunExample(dir, "click UIManager/LevelStartPopup/FreeSpace; wait 1; tap right; wait 10; screen");
            Assert.Contains("TxtScore=\"1\", TxtBestLabel=\"BEST\", TxtBestScore=\"3\"", second);
        }

        /// <summary>
        /// The refreshed cache is checked after one launch against a local config server, and then
        /// once more through a launch made without that server.
        /// </summary>
        [Fact]
        public void AppDataIsRefreshedFromTheServerAtGameOver()
        {
            // The server's app data: other experiments, a new rewarded video reward, level 0 in a
            // new version, with the shipped level files beside it.
            string served = NewDir();
            string shipped = Path.Combine(System.AppContext.BaseDirectory, "Resources", "JalteVex");
            // Each shipped JSON file is copied to the same relative path, so the served directory
            // has the shipped layout.
            foreach (string file in Directory.GetFiles(shipped, "*.json", SearchOption.AllDirectories))
            {
                string target = Path.Combine(served, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            JObject appData = JObject.Parse(File.ReadAllText(Path.Combine(served, "AppData.json")));
            // The experiment is token ServerTest in partition B, which the last launch must report
            // as "Experiment_ServerTest=B".
            appData["experiments"] = JArray.Parse("[{\"token\":\"ServerTest\",\"partition\":\"B\"}]");
            appData["features"].First(f => (string)f["token"] == "RewardedVideo")["properties"]["GemCount"] = 77;
            JToken levels = appData["features"].First(f => (string)f["token"] == "GameLevels");
            // Both versions become "2", and the check for levels/GameLevels/0.json expects that
            // level to be synchronised.
            levels["version"] = "2";
            levels["properties"]["levels"][0]["version"] = "2";
            File.WriteAllText(Path.Combine(served, "AppData.json"), appData.ToString());

            // The tenth run asks at its end.
            string dir = NewDir("\"TotalGameplaysCount\":\"i:9\"," + Game.SkipTutorial);
            // The server serves that AppData.json and returns its URL, which reaches the game only
            // through the JALTEVEX_API_URL environment variable.
            System.Diagnostics.Process server = Processes.StartConfigServer(Path.Combine(served, "AppData.json"), out string apiUrl);
            try
            {
                // The final "wait 2" leaves two more seconds after the tenth run's game over for
                // the refresh to complete.
                string output = Processes.RunExample(dir, "click UIManager/LevelStartPopup/FreeSpace; wait 1; tap right; wait 10; wait 2",
                    new Dictionary<string, string> { ["JALTEVEX_API_URL"] = apiUrl });
                NoErrors(output);
            }
            finally
            {
                // The server is killed and waited for even when the run throws, so no process
                // outlives the test.
                server.Kill();
                server.WaitForExit();
            }

            string cache = File.ReadAllText(Path.Combine(dir, "JalteVex", "app_data.json"));
            Assert.Contains("ServerTest", cache);
            Assert.Contains("77", cache);
            Assert.True(File.Exists(Path.Combine(dir, "JalteVex", "levels", "GameLevels", "0.json")), "level 0 was not synchronised");

            // The next launch reads the cache: its analytics carry the server's experiment.
            string next = Processes.RunExample(dir, "click UIManager/LevelStartPopup/FreeSpace; wait 1; tap right; wait 10");
            Assert.Contains("Experiment_ServerTest=B", next);
        }
    }
}
