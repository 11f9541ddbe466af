// Part of the stand-in for the Unity engine: cameras, renderers, assets, animators, particles and
// colliders. Nothing is drawn; components only hold their values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Texture2D : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AssetBundle : Object
    {
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset(byte[] bytes) { _bytes = bytes; }

        // Like Unity, a UTF-8 byte order mark is dropped.
        public string text { get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); } }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        /// <summary>A unit square at the object's position, scaled by its world scale.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>An orthographic camera looking at the screen (Screen.width x Screen.height pixels).</summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                return Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public float orthographicSize { get; set; } = 5;
        public Color backgroundColor { get; set; }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize;
            return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * 2 * h * aspect, c.y + (p.y / pixelHeight - 0.5f) * 2 * h, c.z + p.z);
        }
    }

    /// <summary>Keeps its parameters. Clip events come from EngineHost.AddAnimationEvent.</summary>
    public class Animator : Behaviour
    {
        internal class Event
        {
            public string Trigger, Method;
            public float Delay;
        }

        internal List<Event> Events = new List<Event>();
        public void SetTrigger(string name)
        {
            Fire(name);
        }

        public void SetBool(string name, bool value) { }

        void Fire(string name)
        {
            foreach (var e in Events.Where(e => e.Trigger == name))
            {
                Engine.AddTimer(e.Delay, this, () =>
                {
                    if (isActiveAndEnabled)
                    {
                        gameObject.SendMessage(e.Method, null, SendMessageOptions.RequireReceiver);
                    }
                });
            }
        }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    /// <summary>No physics: nothing raises the trigger or collision messages.</summary>
    public class Collider2D : Behaviour
    {
    }

    public class Collision2D
    {
        public Collider2D collider { get; }
    }
}
