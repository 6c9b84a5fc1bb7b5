// A plain stand-in for the Unity engine, so that the game's scripts build and run here: only the
// members that the scripts call, with no rendering, no physics and no object hierarchy. Engine.Run
// plays Unity's frame loop: Start, Update, Invoke and coroutine waits.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    // Rotations are not kept.
    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public static class Mathf
    {
        public static float Abs(float f) { return System.Math.Abs(f); }
        public static int Min(int a, int b) { return System.Math.Min(a, b); }
        public static int FloorToInt(float f) { return (int)System.Math.Floor(f); }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class Object
    {
        // Clones the object with its components, each copy's fields as the original's.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = new GameObject();
            clone.transform.position = position;
            foreach (Component c in original.components)
            {
                clone.Add((Component)c.MemberwiseClone());
            }
            return clone;
        }

        public static void Destroy(GameObject obj)
        {
            foreach (Component c in obj.components)
            {
                c.destroyed = true;
            }
        }
    }

    public class GameObject : Object
    {
        public Transform transform = new Transform();
        internal List<Component> components = new List<Component>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Add(component);
            return component;
        }

        internal void Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.added.Add(behaviour);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default(T);
        }

        // With no hierarchy, an object has no children and only the object itself is searched.
        public T GetComponentInChildren<T>() { return GetComponent<T>(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        internal bool destroyed;
    }

    public class MonoBehaviour : Component
    {
        public void Invoke(string methodName, float time) { Engine.Schedule(this, methodName, null, time); }

        public void CancelInvoke(string methodName)
        {
            Engine.timers.RemoveAll(t => t.owner == this && t.methodName == methodName);
        }

        public void StartCoroutine(IEnumerator routine) { Engine.Step(this, routine); }
    }

    // The frame loop, at a fixed step of simulated time.
    public static class Engine
    {
        public const float step = 0.02f;
        static double time;
        internal static List<MonoBehaviour> added = new List<MonoBehaviour>();
        static List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal static List<Timer> timers = new List<Timer>();

        // A pending Invoke (methodName) or coroutine wait (routine), due at the given time.
        internal class Timer
        {
            public MonoBehaviour owner;
            public string methodName;
            public IEnumerator routine;
            public double at;
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)System.Math.Ceiling(seconds / step); frames > 0; frames--)
            {
                Frame();
            }
        }

        static void Frame()
        {
            time += step;
            List<MonoBehaviour> starting = added.Where(b => !b.destroyed).ToList();
            added.Clear();
            live.AddRange(starting);
            live.RemoveAll(b => b.destroyed);
            foreach (MonoBehaviour b in starting)
            {
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in live.ToList())
            {
                Call(b, "Update");
            }
            foreach (Timer t in timers.Where(t => t.at <= time).OrderBy(t => t.at).ToList())
            {
                // A call that an earlier one cancelled, or whose object is destroyed, is dropped.
                if (!timers.Remove(t) || t.owner.destroyed) continue;
                if (t.routine != null) Step(t.owner, t.routine); else Call(t.owner, t.methodName);
            }
        }

        static void Call(MonoBehaviour b, string methodName)
        {
            MethodInfo method = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(b, null);
        }

        internal static void Schedule(MonoBehaviour owner, string methodName, IEnumerator routine, float delay)
        {
            timers.Add(new Timer { owner = owner, methodName = methodName, routine = routine, at = time + delay });
        }

        // Runs a coroutine up to its next yield, and resumes it when its wait is due (next frame
        // for any other yield).
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                Schedule(owner, null, routine, wait != null ? wait.seconds : 0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}

// LevelController names this namespace and calls nothing in it; across assemblies a namespace
// exists only when it holds a type.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
