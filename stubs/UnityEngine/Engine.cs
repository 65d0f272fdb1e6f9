// A stand-in for the Unity engine, written for these scripts: no drawing, sounds printed.
// The host's part: one frame of 1/60 s holding some keys, with the engine's messages, a physics
// step of circles and the scripts' coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static bool loading;
        internal static HashSet<GameObject> doomed = new HashSet<GameObject>();
        static List<(MonoBehaviour owner, IEnumerator routine, float at)> waiting = new List<(MonoBehaviour, IEnumerator, float)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();

        /// <summary>
        /// Unlike Unity, physics runs once per frame, just before Update, with no FixedUpdate. A
        /// coroutine started in Start or Update that yields null is resumed again in this same
        /// frame's coroutine pass, where Unity waits for the next frame.
        /// </summary>
        public static void Frame(params KeyCode[] keys)
        {
            Time.frames++;
            Input.before = Input.held;
            Input.held = new HashSet<KeyCode>(keys);
            foreach (MonoBehaviour s in Scripts().Where(s => s.enabled && !s.started))
            {
                s.started = true;
                Send(s, "Start");
            }
            Physics();
            foreach (MonoBehaviour s in Scripts().Where(s => s.started)) Send(s, "Update");
            foreach (var w in waiting.ToList())
            {
                if (!w.owner || !w.owner.gameObject.activeInHierarchy) waiting.Remove(w);
                else if (Time.time >= w.at)
                {
                    waiting.Remove(w);
                    Resume(w.owner, w.routine);
                }
            }
            foreach (MonoBehaviour s in Scripts().Where(s => s.started)) Send(s, "LateUpdate");
            foreach (GameObject g in doomed)
            {
                g.transform.parent?.children.Remove(g.transform);
                g.Remove();
            }
            doomed.Clear();
        }

        internal static void Clear()
        {
            doomed.Clear();
            waiting.Clear();
            touching.Clear();
        }

        // Awake, once per script, for the scripts of an active object (and of its children if deep).
        internal static GameObject Wake(GameObject g, bool deep)
        {
            if (loading || !g.activeInHierarchy) return g;
            foreach (MonoBehaviour s in g.components.OfType<MonoBehaviour>().Where(s => !s.awoken).ToList())
            {
                s.awoken = true;
                Send(s, "Awake");
            }
            if (deep) foreach (Transform child in g.transform) Wake(child.gameObject, true);
            return g;
        }

        // Runs a coroutine to its next WaitForSeconds (or next frame).
        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                waiting.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
        }

        static List<MonoBehaviour> Scripts() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        // Calls a message found by name, like the engine does, on an enabled script of an active object.
        static void Send(MonoBehaviour s, string message, object argument = null)
        {
            if (!s.gameObject.activeInHierarchy || !s.enabled && message != "Awake") return;
            var key = (s.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo m))
                messages[key] = m = s.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(s, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { argument }, null);
        }

        static void SendAll(GameObject g, string message, object argument)
        {
            foreach (MonoBehaviour s in g.components.OfType<MonoBehaviour>().ToList()) Send(s, message, argument);
        }

        // Bodies move by their velocity; pairs of colliders that start to overlap get their message.
        static void Physics()
        {
            List<GameObject> live = GameObject.all.Where(g => g.activeInHierarchy).ToList();
            foreach (GameObject g in live)
            {
                Rigidbody2D body = g.GetComponent<Rigidbody2D>();
                if (body == null) continue;
                body.velocity = body.velocity + body.force * Time.deltaTime;
                body.force = Vector2.zero;
                g.transform.position += (Vector3)body.velocity * Time.deltaTime;
            }
            List<Collider2D> colliders = live.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var started = new List<(Collider2D a, Collider2D b)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || Vector3.Distance(a.transform.position, b.transform.position) >= a.reach + b.reach) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) started.Add((a, b));
                }
            touching = now;
            // Unity sends these only when at least one of the pair has a Rigidbody2D; here any two
            // overlapping colliders on different objects get them.
            foreach (var (a, b) in started)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    SendAll(a.gameObject, "OnTriggerEnter2D", b);
                    SendAll(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    SendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    SendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
        }
    }
}
