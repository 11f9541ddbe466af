// Replacement for PathologicalGames SpawnPool: spawns instances of its prefabs by name and reuses despawned ones.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Registers itself in PoolManager.Pools under poolName (the GameObject's name when empty).
    /// Instances get the messages OnSpawned after activation and OnDespawned before deactivation.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public List<Transform> prefabs = new List<Transform>();

        private readonly List<Transform> _spawned = new List<Transform>();
        private readonly Dictionary<string, Stack<Transform>> _despawned = new Dictionary<string, Stack<Transform>>();
        private readonly Dictionary<Transform, string> _prefabNames = new Dictionary<Transform, string>();

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                // Takes the object's name as it is; PoolManager's own SpawnPool also strips "Pool"
                // and "(Clone)" from it.
                poolName = gameObject.name;
            }
            PoolManager.Pools.Add(this);
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabName, transform);
        }

        public Transform Spawn(string prefabName, Transform parent)
        {
            Transform instance;
            Stack<Transform> despawned;
            if (_despawned.TryGetValue(prefabName, out despawned) && despawned.Count > 0)
            {
                instance = despawned.Pop();
            }
            else
            {
                Transform prefab = prefabs.Find(p => p.name == prefabName);
                if (prefab == null)
                {
                    Debug.LogError("SpawnPool " + poolName + ": no prefab named '" + prefabName + "'");
                    return null;
                }
                instance = Instantiate(prefab);
                instance.name = prefabName;
                _prefabNames[instance] = prefabName;
            }

            instance.SetParent(parent, false);
            _spawned.Add(instance);
            instance.gameObject.SetActive(true);
            // This sends the message only to the instance's root object, with no argument, and
            // OnDespawned works the same way. PoolManager's SpawnPool broadcasts OnSpawned to the
            // whole instance and passes the pool as the argument.
            instance.SendMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
            return instance;
        }

        public void Despawn(Transform instance, Transform parent)
        {
            if (!_spawned.Remove(instance))
            {
                Debug.LogError("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool");
                return;
            }

            instance.SendMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
            instance.SetParent(parent, false);
            instance.gameObject.SetActive(false);

            string prefabName = _prefabNames[instance];
            if (!_despawned.TryGetValue(prefabName, out Stack<Transform> despawned))
            {
                _despawned[prefabName] = despawned = new Stack<Transform>();
            }
            despawned.Push(instance);
        }

        public void Despawn(Transform instance, float seconds, Transform parent)
        {
            StartCoroutine(DespawnAfter(instance, seconds, parent));
        }

        private IEnumerator DespawnAfter(Transform instance, float seconds, Transform parent)
        {
            yield return new WaitForSeconds(seconds);

            // Skipped if it was despawned in the meantime.
            if (_spawned.Contains(instance))
            {
                Despawn(instance, parent);
            }
        }

        public void DespawnAll()
        {
            foreach (Transform instance in _spawned.ToArray())
            {
                Despawn(instance, transform);
            }
        }
    }
}
