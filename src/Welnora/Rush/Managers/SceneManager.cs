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
            LoadIntroScene(SceneNameSplash);
        }

        public static void LoadIntroScene()
        {
            LoadIntroScene(SceneNameIntro);
        }

        public static void LoadMainScene()
        {
            LoadIntroScene(SceneNameMain);
        }

        /// <summary>
        /// All three public loaders go through this method; loading is asynchronous and returns
        /// before the scene is ready.
        /// </summary>
        private static void LoadIntroScene(string sceneName)
        {
            Application.LoadLevelAsync(sceneName);
        }
    }
}
