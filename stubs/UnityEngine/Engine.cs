// A stand-in for the Unity engine, which is not rebuilt: the scene, the frame loop and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's loop: not part of Unity. The scene's state is static.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();
        static int frame;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
        }

        /// <summary>Advances Time, then runs each Start not yet run, every Update, and the coroutines due.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            frame++;
            foreach (MonoBehaviour b in Behaviours())
            {
                // Only the object's own activeSelf is checked, so an inactive parent does not hold
                // back Start or Update here, unlike Unity, which needs the whole parent chain
                // active. Only Awake, Start and Update are ever sent; there is no OnEnable,
                // LateUpdate or FixedUpdate.
                if (!b.started && b && b.gameObject.activeSelf)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && b && b.gameObject.activeSelf)
                {
                    Send(b, "Update");
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                if (r.frame < frame && Time.time >= r.until)
                {
                    Advance(r);
                }
            }
        }

        /// <summary>Empties the scene and sets time back.</summary>
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            frame = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeSelf)
                {
                    behaviours.AddRange(go.components.OfType<MonoBehaviour>());
                }
            }
            return behaviours;
        }

        internal static void Wake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        static void Send(MonoBehaviour b, string message)
        {
            (System.Type, string) key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (System.Type t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            if (method != null)
            {
                ((System.Action)method.CreateDelegate(typeof(System.Action), b))();
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Advance(r);
        }

        /// <summary>Runs to the next yield; a destroyed owner's coroutine stops.</summary>
        static void Advance(Routine r)
        {
            // Only a destroyed owner ends a coroutine here; in Unity, deactivating its GameObject
            // also stops it. Any yielded value other than WaitForSeconds is treated as a one-frame
            // wait.
            if (r.owner && r.body.MoveNext())
            {
                r.frame = frame;
                r.until = r.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            }
            else
            {
                routines.Remove(r);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>There is no renderer: nothing is drawn.</summary>
    public static class Debug
    {
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
