// Stand-in for the Unity engine: the scene's objects and their components, sound, UI text and scene management.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The copy starts active even from an inactive original, unlike Unity, where a clone
            // keeps the original's active state.
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var component in original.components)
            {
                copy.components.Add(component.CopyTo(copy));
            }
            return copy;
        }

        // The object leaves the scene at the end of the frame.
        public static void Destroy(GameObject gameObject)
        {
            Engine.destroyed.Add(gameObject);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (var gameObject in GameObject.scene.Where(o => o.activeSelf || includeInactive))
            {
                if (gameObject is T match)
                {
                    found.Add(match);
                }
                found.AddRange(gameObject.components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string name;
        public string tag;
        public int layer;
        public Transform transform = new Transform();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return scene.FirstOrDefault(o => o.activeSelf && o.tag == tag);
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal Component CopyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
    }

    public class Collider2D : Component
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        internal bool Touches(Collider2D other)
        {
            Vector3 a = transform.position + offset;
            Vector3 b = other.transform.position + other.offset;
            return Math.Abs(a.x - b.x) < (size.x + other.size.x) / 2 && Math.Abs(a.y - b.y) < (size.y + other.size.y) / 2;
        }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public class AudioSource : Component
    {
        // There is no sound device: playing prints the name of the object that holds the source.
        public void Play()
        {
            Debug.Log("play " + gameObject.name);
        }
    }

    public class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is ignored and no menu is added, unlike Unity, which adds the method to
        /// the component's context menu in the Inspector.
        /// </summary>
        public ContextMenu(string itemName)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// This is empty, unlike Unity's SceneManager, which loads scenes.
    /// </summary>
    public static class SceneManager
    {
    }
}
