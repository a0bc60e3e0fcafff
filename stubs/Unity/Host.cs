// Stand-in for the Unity player itself, the host's part and not Unity API: it holds the live scene
// and the Resources, and plays one frame at a time: Start, Update, coroutines, triggers, destroys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> scene = new();
        internal static Dictionary<string, Object> resources = new();
        internal static List<GameObject> doomed = new();
        internal static int frameCount;
        static HashSet<(GameObject, GameObject)> touching = new();

        internal static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.SelectMany(c => Tree(c.gameObject)));

        // A registered GameObject is a prefab: it leaves the live scene.
        public static void Register(string path, Object asset)
        {
            resources[path] = asset;
            if (asset is GameObject g) scene.RemoveAll(Tree(g).Contains);
        }

        public static void Clear()
        {
            scene.Clear();
            doomed.Clear();
            touching.Clear();
        }

        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => b.enabled && !b.started).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.started))
                if (b.enabled) Call(b, "Update");
            foreach (MonoBehaviour b in behaviours)
                foreach (var r in b.routines.Where(r => r.frame < frameCount && r.time <= Time.time).ToList())
                {
                    b.routines.Remove(r);
                    b.StartCoroutine(r.routine);
                }
            Triggers();
            foreach (GameObject g in doomed.SelectMany(Tree).ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                scene.Remove(g);
            }
            doomed.Clear();
        }

        // Two root objects touch while an enabled CapsuleCollider of each overlaps the other's.
        static void Triggers()
        {
            // Unlike Unity, which needs a Rigidbody on one side and tests real collider shapes in
            // its physics step, this stub compares axis-aligned bounds of capsules only, once per
            // frame after coroutines, and never sends OnTriggerStay.
            var roots = scene.Where(g => g.transform.parent == null).Select(g => (g, Capsules(g).Select(c => c.bounds).ToList())).ToList();
            touching.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
            for (int i = 0; i < roots.Count; i++)
                for (int j = i + 1; j < roots.Count; j++)
                {
                    GameObject a = roots[i].g, b = roots[j].g;
                    bool touches = roots[i].Item2.Any(ba => roots[j].Item2.Any(bb => Overlap(ba, bb)));
                    string message = touches && touching.Add((a, b)) ? "OnTriggerEnter" : !touches && touching.Remove((a, b)) ? "OnTriggerExit" : null;
                    if (message == null) continue;
                    Send(a, message, b);
                    Send(b, message, a);
                }
        }

        static IEnumerable<CapsuleCollider> Capsules(GameObject root) => Tree(root).SelectMany(g => g.components.OfType<CapsuleCollider>()).Where(c => c.enabled);

        static bool Overlap(Bounds a, Bounds b) => Math.Abs(a.center.x - b.center.x) <= (a.size.x + b.size.x) / 2 && Math.Abs(a.center.y - b.center.y) <= (a.size.y + b.size.y) / 2 && Math.Abs(a.center.z - b.center.z) <= (a.size.z + b.size.z) / 2;

        static void Send(GameObject to, string message, GameObject other)
        {
            // Unity passes the collider that actually touched. Here it is the other root's first
            // Collider, or else its first enabled capsule.
            Collider collider = other.GetComponent<Collider>() ?? Capsules(other).FirstOrDefault();
            foreach (MonoBehaviour b in to.components.OfType<MonoBehaviour>().ToList())
                Call(b, message, collider);
        }

        // As in Unity, an exception from a script is logged and the frame goes on.
        static void Call(MonoBehaviour b, string method, params object[] args)
        {
            try
            {
                b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
            }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }
    }
}
