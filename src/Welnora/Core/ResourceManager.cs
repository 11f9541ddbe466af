/*
 * Caches Resources.Load results by name and swaps resource sets when the scene changes. Each scene
 * is registered with a list of resource names. Load(scene) drops names the old scene had and the
 * new one lacks, asks Unity to unload unused assets, then loads the names only the new scene
 * needs, one per frame on a coroutine, and raises LoadComplete at the end. Names shared by both
 * scenes stay cached. A single static instance is created with the class and owns a hidden
 * persistent host for its coroutines.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;





namespace Welnora.Core
{
    public class ResourceManager
    {


/// <summary>
/// Initialized with an empty delegate so it can be invoked without a null check; it fires after
/// every batch, whether started by Load(scene) or Load(names).
/// </summary>
public event Action LoadComplete = () => { };

        private ResourceManager()
        {
            _resources = new Dictionary<string, UnityEngine.Object>(); ;
            _resourceNamesPerLevel = new Dictionary<string, List<string>>();
            CreateGameObject();
        }


        /// <summary>
        /// Created when the class is first used; its constructor creates the host GameObject.
        /// </summary>
        public static ResourceManager instance = new ResourceManager();

        private Dictionary<string, UnityEngine.Object> _resources;
        private Dictionary<string, List<string>> _resourceNamesPerLevel;
        private MonoBehaviour _monoBehaviour;

        public string CurrentScene { get; private set; }

        private void CreateGameObject()
        {
            GameObject host = new GameObject("[ResourceManager]");
            UnityEngine.Object.DontDestroyOnLoad(host);
            _monoBehaviour = host.AddComponent<CoroutineHost>();
        }

        public void RegisterResources(string scene, List<string> resourceNames)
        {
            if (_resourceNamesPerLevel.ContainsKey(scene)) {
                // Each scene can be registered only once; the given list is stored by reference.
                throw new UnityException(formatMessage("Resources allready registered for scene " + scene));
            }

            _resourceNamesPerLevel[scene] = resourceNames;
        }

        private List<string> GetResourceNames(string scene)
        {
            // A null scene means nothing is loaded yet, so the first Load releases nothing and
            // loads every name registered for the new scene.
            if (scene == null) {
                return new List<string>();
            }

            List<string> names;
            if (_resourceNamesPerLevel.TryGetValue(scene, out names)) {
                return names;
            }
            else {
                // An unregistered scene throws, including inside Load, before CurrentScene
                // changes.
                throw new UnityException(formatMessage("No resources registered for scene " + scene));
            }
        }

        public void Load(string scene)
        {
            var currentSceneResources = GetResourceNames(CurrentScene);
            var newSceneResources = GetResourceNames(scene);

            // Example: current {A, B}, new {B, C}: A is released, C is loaded, B stays cached.
            var releaseNames = currentSceneResources.Except(newSceneResources).ToList();
            var loadNames = newSceneResources.Except(currentSceneResources).ToList();

            // CurrentScene switches before the new resources have finished loading.
            CurrentScene = scene;

            // Release old resources
            Release(releaseNames);


            // Release only drops dictionary references; this unload lets Unity free assets nothing
            // else references, and loading waits for it to finish.
            var asyncOperation = Resources.UnloadUnusedAssets();
            _monoBehaviour.StartCoroutine(SceneChangeCoroutine(asyncOperation, loadNames));
        }


        public void Load(List<string> names)
        {
            _monoBehaviour.StartCoroutine(LoadAsync(names));
        }

        public UnityEngine.Object LoadResource(string name)
        {
            // A cached entry is returned without reloading; a missing resource throws and is not
            // cached.
            if (!_resources.ContainsKey(name)) {
                var resource = Resources.Load(name);
                if (resource == null) {
                    throw new UnityException(formatMessage(name + "' is not present in Resources"));
                }

                _resources[name] = resource;
            }

            return _resources[name];
        }


        private System.Collections.IEnumerator LoadAsync(List<string> names)
        {
            foreach (var name in names) {
                // Yielding before each load spreads loads over frames; a missing name throws
                // inside the coroutine and stops it before LoadComplete.
                yield return null;
                LoadResource(name);
            }

            LoadComplete();
        }

        private System.Collections.IEnumerator SceneChangeCoroutine(AsyncOperation unloadOperation, List<string> toLoad)
        {
            yield return unloadOperation;
            Load(toLoad);
        }


        public void Release(List<string> names)
        {
            names.ForEach(name => ReleaseResource(name));
        }

        public void Release(string scene)
        {
            Release(GetResourceNames(scene));
        }

        public void ReleaseResource(string name)
        {
            UnityEngine.Object resource;
            // Unknown names are ignored; the asset itself is not unloaded here.
            if (_resources.TryGetValue(name, out resource)) {
                _resources.Remove(name);
            }
        }

        public override string ToString()
        {
            // Counts every loaded Unity object, not only the cached resources.
            var all = Resources.FindObjectsOfTypeAll<UnityEngine.Object>();
            return formatMessage(string.Format("\n Object Count: {0} \n Resource Count: {1} \n", all.Count(), _resources.Count));
        }

        public string formatMessage(string message)
        {
            return "[ResourceManager] " + message;
        }


    }
}
