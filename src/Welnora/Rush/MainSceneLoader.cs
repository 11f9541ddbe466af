/*
 * Boot step that marks itself passed in Awake, initializes language and UI in Start, then waits
 * for the end of the frame before loading the main scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Welnora.Rush.Managers;

namespace Welnora.Rush
{
    public class MainSceneLoader : MonoBehaviour
    {
        public static bool IsPassed = false;

        void Awake()
        {
            IsPassed = true;
        }

        void Start()
        {
            RushLangManager.Init();
            Welnora.UI.UIManager.Instance.Init();
            StartCoroutine(LoadMainSceneCo());
        }

        IEnumerator LoadMainSceneCo()
        {
            yield return new WaitForEndOfFrame();
            Rush.Managers.SceneManager.LoadMainScene();
        }
    }
}
