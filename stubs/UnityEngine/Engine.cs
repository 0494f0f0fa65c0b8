// Stand-in for the Unity engine: the frame that the host runs, and the engine's static services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    // Unity runs its frames itself; here the host calls Frame.
    public static class Engine
    {
        internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // Unity logs an exception that leaves a script's own thread or callback, and keeps running.
        static Engine()
        {
            ExceptionHandling.SetUnhandledExceptionHandler(exception =>
            {
                Debug.Log(exception);
                return true;
            });
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Input.NextFrame();
            foreach (var script in Object.FindObjectsOfType<MonoBehaviour>().Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }

            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.velocity.y -= 9.81f * body.gravityScale * deltaTime;
                body.transform.position += body.velocity * deltaTime;
            }

            // A body's box that begins to touch another object's box sends both objects a message.
            var colliders = Object.FindObjectsOfType<Collider2D>();
            var touchingNow = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in colliders.Where(c => c.gameObject.GetComponent<Rigidbody2D>() != null))
            {
                foreach (var b in colliders.Where(c => c.gameObject != a.gameObject && a.Touches(c)))
                {
                    touchingNow.Add((a, b));
                    if (touching.Contains((a, b)))
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        Send(a.gameObject, "OnTriggerEnter2D", b);
                        Send(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
                }
            }
            touching = touchingNow;

            foreach (var script in Object.FindObjectsOfType<MonoBehaviour>())
            {
                Call(script, "Update");
            }

            foreach (var gameObject in destroyed.ToArray())
            {
                GameObject.scene.Remove(gameObject);
                Send(gameObject, "OnDestroy");
            }
            destroyed.Clear();
        }

        static void Send(GameObject gameObject, string message, params object[] args)
        {
            foreach (var script in gameObject.components.OfType<MonoBehaviour>())
            {
                Call(script, message, args);
            }
        }

        // Scripts get messages by name, whatever their access.
        static void Call(MonoBehaviour script, string message, params object[] args)
        {
            var method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // An exception from a script's message leaves Frame here, unlike Unity, which logs one
            // thrown in Start or Update and goes on with the frame.
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only Space exists here, unlike Unity's KeyCode, which lists every key.
        /// </summary>
        Space = 32
    }

    public static class Input
    {
        static KeyCode? reported;
        static KeyCode? pressed;

        // The host reports a key; GetKeyDown sees it during the next frame only.
        public static void ReportKey(KeyCode key)
        {
            reported = key;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed == key;
        }

        internal static void NextFrame()
        {
            pressed = reported;
            reported = null;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        public static float Range(float min, float max)
        {
            // This never returns max, unlike Unity's float Range, which includes max.
            return min + (float)System.Random.Shared.NextDouble() * (max - min);
        }
    }
}
