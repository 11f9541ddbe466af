/*
 * Loads the splash, intro and main scenes by name through Application.LoadLevelAsync. The returned
 * operation is discarded, so callers cannot wait on or track the load.
 */
using UnityEngine;

namespace Welnora.Rush.Managers
{
    public class SceneManager
    {
        private const string SceneNameSplash = "Splash";
        private const string SceneNameIntro = "Intro";
        private const string SceneNameMain = "Main";

        public SceneManager()
        {
        }

        public static void LoadSplashScene()
        {
            LoadScene(SceneNameSplash);
        }

        public static void LoadIntroScene()
        {
            LoadScene(SceneNameIntro);
        }

        public static void LoadMainScene()
        {
            LoadScene(SceneNameMain);
        }

        /// <summary>
        /// The name must match a scene included in the build.
        /// </summary>
        private static void LoadScene(string sceneName)
        {
            Application.LoadLevelAsync(sceneName);
        }
    }
}
