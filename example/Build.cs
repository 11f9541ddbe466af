// Small helpers the scene builders use: children by path, components by name, serialized fields.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds object hierarchies from slash-separated paths. Go walks or creates each child, and
    /// Add and Table put components on the object it returns. TypeOf resolves the component names
    /// that Table reads, and Set writes fields by reflection. Nothing is ever removed: existing
    /// children and components are reused, so the same path can appear in several tables and
    /// repeating a component adds nothing.
    /// </summary>
    public static class Build
    {
        /// <summary>
        /// Only component types from these three assemblies can be named in a table line.
        /// </summary>
        static readonly Assembly[] Assemblies =
        {
            typeof(GameObject).Assembly, typeof(PathologicalGames.SpawnPool).Assembly, typeof(Welnora.Rush.MainSceneLoader).Assembly
        };

        /// <summary>
        /// The child at "a/b/c" under root, made (with a RectTransform under a UI parent) where missing.
        /// </summary>
        public static GameObject Go(GameObject root, string path)
        {
            Transform t = root.transform;
            // Empty segments are dropped, so "" returns root itself and "a//b" is the same as
            // "a/b".
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Transform child = t.Find(part);
                if (child == null)
                {
                    // A new child gets a RectTransform only when its parent has one, so paths
                    // under a UI root stay UI objects; SetParent with false keeps local values.
                    GameObject go = t is RectTransform ? new GameObject(part, typeof(RectTransform)) : new GameObject(part);
                    go.transform.SetParent(t, false);
                    child = go.transform;
                }
                t = child;
            }
            return t.gameObject;
        }

        public static T Add<T>(GameObject root, string path = "") where T : Component
        {
            GameObject go = Go(root, path);
            T component = go.GetComponent<T>();
            // The existing component is returned when present, so repeated calls for one path
            // yield the same instance.
            return component != null ? component : go.AddComponent<T>();
        }

        /// <summary>
        /// Applies lines "path: Component Component ..." to root; a path starting with '!' ends in an
        /// inactive object.
        /// </summary>
        public static void Table(GameObject root, params string[] lines)
        {
            foreach (string line in lines)
            {
                // A line without a colon only creates the object, and any text after a second
                // colon is ignored.
                string[] halves = line.Split(':');
                string path = halves[0].Trim();
                // The '!' hides only the last object of the path; ancestors that Go creates along
                // the way stay active.
                bool inactive = path.StartsWith("!");
                GameObject go = Go(root, path.TrimStart('!'));
                if (halves.Length > 1)
                {
                    foreach (string name in halves[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Type type = TypeOf(name);
                        if (go.GetComponent(type) == null)
                        {
                            go.AddComponent(type);
                        }
                    }
                }
                if (inactive)
                {
                    go.SetActive(false);
                }
            }
        }

        static ILookup<string, Type> _components;

        public static Type TypeOf(string name)
        {
            if (_components == null)
            {
                // The lookup is built on the first call and then cached, keyed by short type name,
                // so equal names in different namespaces collide.
                _components = Assemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t)).ToLookup(t => t.Name);
            }
            Type[] found = _components[name].ToArray();
            // Both no match (a misspelt name) and several matches throw, so each name must resolve
            // to exactly one type.
            if (found.Length != 1)
            {
                throw new ArgumentException(found.Length + " component types named " + name);
            }
            return found[0];
        }

        /// <summary>
        /// Sets a serialized field (private ones too), as the Inspector would.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            // Walks up the base types because GetField on a derived type does not return private
            // fields declared in its base classes.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException("no field " + field + " in " + target.GetType().Name);
        }
    }
}
