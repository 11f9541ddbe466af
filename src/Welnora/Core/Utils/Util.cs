using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Welnora.Core.Utils
{
    public static class Util
    {
        /// <summary>
        /// The descendant at a path like "a/b/c", or null when there is none.
        /// </summary>
        public static GameObject GetChild(this GameObject parent, string path)
        {
            Transform child = parent.transform.Find(path);
            return child == null ? null : child.gameObject;
        }

        /// <summary>
        /// The component on the descendant at path, or null when either is missing.
        /// </summary>
        public static T GetChild<T>(this GameObject parent, string path) where T : Component
        {
            Transform child = parent.transform.Find(path);
            return child == null ? null : child.GetComponent<T>();
        }

        /// <summary>
        /// A new instance of the prefab at a Resources path.
        /// </summary>
        public static GameObject Create(string resourcePath)
        {
            return UnityEngine.Object.Instantiate(Resources.Load(resourcePath)) as GameObject;
        }

        public static T Create<T>(string resourcePath) where T : Component
        {
            return Create(resourcePath).GetComponent<T>();
        }

        /// <summary>
        /// Parents child under parent, keeping the child's local position, rotation and scale.
        /// </summary>
        public static void AddChild(GameObject parent, GameObject child)
        {
            child.transform.SetParent(parent.transform, false);
        }

        /// <summary>
        /// A copy of the direct children, safe to use while they are reparented.
        /// </summary>
        public static List<Transform> GetChildList(this Transform parent)
        {
            return parent.Cast<Transform>().ToList();
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            return collection == null || !collection.Any();
        }

        /// <summary>
        /// Orders objects by their local x.
        /// </summary>
        public class CompareX : IComparer<GameObject>
        {
            public int Compare(GameObject a, GameObject b)
            {
                return a.transform.localPosition.x.CompareTo(b.transform.localPosition.x);
            }
        }
    }
}
