// Stand-in for the Unity engine (UnityEngine): only the members that the game's scripts, the
// example and the tests call. No rendering and no physics engine: positions, scales, bounds and
// the objects of one scene, played frame by frame by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude == 0f ? new Vector3() : this / magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 dir = target - current;
            return dir.magnitude <= maxDistanceDelta ? target : current + dir.normalized * maxDistanceDelta;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public bool Contains(Vector3 point) => Math.Abs(point.x - center.x) <= size.x / 2 && Math.Abs(point.y - center.y) <= size.y / 2 && Math.Abs(point.z - center.z) <= size.z / 2;
    }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored here, whereas Unity adds a missing required component when
        /// the attributed one is added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        static Object Live(Object o) => o is null || o.destroyed ? null : o;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only GameObjects are queued here, and a component passed in stays in place, whereas
        /// Unity removes that component.
        /// </summary>
        public static void Destroy(Object obj) { if (obj is GameObject g) Host.doomed.Add(g); }
        public static void DestroyObject(Object obj) => Destroy(obj);

        // Copies a GameObject with its children and components; fields that point into the copied
        // hierarchy are pointed at the copies.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy((GameObject)original, null, map);
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped))
                            f.SetValue(c, mapped);
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, whereas Unity appends "(Clone)".
            var copy = new GameObject(original.name) { tag = original.tag };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Where(c => c is not Transform))
            {
                var clone = (Component)c.MemberwiseClone();
                if (clone is MonoBehaviour m) { m.started = false; m.routines = new(); }
                map[c] = clone;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new();

        /// <summary>
        /// The default name here is "GameObject", whereas Unity names a parameterless new object
        /// "New Game Object".
        /// </summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => Host.Tree(this).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        public static GameObject Find(string name) => Host.scene.FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that is not defined gives null here, and an empty array below, whereas Unity
        /// throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Host.scene.FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.scene.Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    // Rotation is ignored; a child's position is its parent's plus its local position.
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion localRotation = Quaternion.identity;
        internal List<Transform> children = new();
        Transform _parent;

        public Transform parent
        {
            get => _parent;
            // Reparenting keeps localPosition, so the world position shifts, whereas Unity's
            // parent setter keeps the world position.
            set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        internal Vector3 worldScale => parent == null ? localScale : new Vector3(parent.worldScale.x * localScale.x, parent.worldScale.y * localScale.y, parent.worldScale.z * localScale.z);

        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<(IEnumerator routine, float time, int frame)> routines = new();

        // Runs the coroutine to its first yield now; Host resumes it once its wait is over.
        public void StartCoroutine(IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                    routines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f), Host.frameCount));
            }
            catch (Exception e) { Debug.Log(e); }
        }

        public void StopCoroutine(IEnumerator routine) => routines.RemoveAll(r => r.routine == routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Sprite : Object { }

    public class Renderer : Behaviour
    {
        /// <summary>
        /// These bounds are just the position and world scale, whereas Unity's enclose the drawn
        /// sprite or mesh.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.worldScale);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Collider : Behaviour
    {
        public Bounds bounds => new Bounds(transform.position, transform.worldScale);
    }

    public class CapsuleCollider : Collider { }

    public class CharacterController : Collider
    {
        /// <summary>
        /// This moves the full motion with no collision and returns nothing, whereas Unity stops at
        /// colliders and returns collision flags.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public static class Physics
    {
        // There is no physics engine here, so there is no collision to ignore.
        public static void IgnoreCollision(Collider collider1, Collider collider2) { }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        public static Object Load(string path) => Host.resources.GetValueOrDefault(path);
        /// <summary>
        /// The type is ignored here, whereas Unity returns only an asset of that type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) => Load(path);
    }
}
