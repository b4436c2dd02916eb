// A plain stand-in of the Unity engine, not the engine: only the members that src/, the added
// classes and the start call, with a small world, physics and frame loop (Host) so the scripts run.
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && v == this;
    public override int GetHashCode() => (x, y, z).GetHashCode();
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Quaternion
{
    internal N.Quaternion q;
    const float Deg = (float)Math.PI / 180;
    Quaternion(N.Quaternion q) { this.q = q; }
    public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
    internal Quaternion inverse => new Quaternion(N.Quaternion.Inverse(q));
    public static Quaternion AngleAxis(float angle, Vector3 axis) =>
        new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(new N.Vector3(axis.x, axis.y, axis.z)), angle * Deg));
    public static Quaternion Euler(float x, float y, float z) =>
        AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion LookRotation(Vector3 forward, Vector3 up) =>
        Euler(-(float)Math.Asin(forward.normalized.y) / Deg, (float)Math.Atan2(forward.x, forward.z) / Deg, 0);
    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
        var angle = 2 * (float)Math.Acos(Math.Min(1, Math.Abs(N.Quaternion.Dot(from.q, to.q)))) / Deg;
        return angle <= maxDegreesDelta ? to : new Quaternion(N.Quaternion.Slerp(from.q, to.q, maxDegreesDelta / angle));
    }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
    public static Vector3 operator *(Quaternion a, Vector3 v)
    {
        var r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), a.q);
        return new Vector3(r.X, r.Y, r.Z);
    }
}

public class Object
{
    public string name;
    internal bool destroyed;
    internal static readonly List<Object> pending = new List<Object>();
    public static implicit operator bool(Object o) => o != null && !o.destroyed;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = Copy(original, null);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }
    public static GameObject Instantiate(GameObject original, Transform parent) => Copy(original, parent);

    static GameObject Copy(GameObject original, Transform parent)
    {
        var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
        copy.transform.SetParent(parent);
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localRotation = original.transform.localRotation;
        copy.transform.localScale = original.transform.localScale;
        foreach (var c in original.components.Where(c => !(c is Transform))) {
            var clone = (Component)c.MemberwiseClone();
            clone.gameObject = copy;
            clone.awoken = clone.started = false;
            copy.components.Add(clone);
        }
        foreach (var child in original.transform.children.ToArray())
            Copy(child.gameObject, copy.transform);
        return copy;
    }

    public static void Destroy(Object o) => pending.Add(o);

    internal static void Flush()
    {
        foreach (var g in pending.OfType<GameObject>().ToArray()) {
            g.transform.SetParent(null);
            Remove(g);
        }
        pending.Clear();
    }

    internal static void Remove(GameObject g)
    {
        g.destroyed = true;
        GameObject.all.Remove(g);
        foreach (var c in g.components) c.destroyed = true;
        foreach (var child in g.transform.children) Remove(child.gameObject);
    }

    internal static IEnumerable<T> Live<T>() =>
        GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>();

    public static T FindObjectOfType<T>() where T : Component => Live<T>().FirstOrDefault();
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true;
    public string tag = "Untagged";
    public int layer;
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }
    public void SetActive(bool value) => active = value;
    public bool activeSelf => active;
    public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component : Object
{
    internal bool awoken, started;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
}

public class Transform : Component
{
    Transform p;
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition, localScale = Vector3.one;
    public Quaternion localRotation = Quaternion.identity;
    public Transform parent => p;
    public Vector3 position {
        get => p == null ? localPosition : p.rotation * localPosition + p.position;
        set => localPosition = p == null ? value : p.rotation.inverse * (value - p.position);
    }
    public Quaternion rotation {
        get => p == null ? localRotation : p.rotation * localRotation;
        set => localRotation = p == null ? value : p.rotation.inverse * value;
    }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public void SetParent(Transform parent)
    {
        var (pos, rot) = (position, rotation);
        p?.children.Remove(this);
        p = parent;
        p?.children.Add(this);
        position = pos;
        rotation = rot;
    }
}

public enum ForceMode { Force, Impulse }

[Flags]
public enum RigidbodyConstraints
{
    None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
    FreezeRotation = 112, FreezeAll = 126
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public float mass = 1, drag;
    public bool useGravity = true;
    public RigidbodyConstraints constraints;
    internal Vector3 pushed;
    // As in the engine, a force reaches the velocity at the next physics step.
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
        pushed += force / mass * (mode == ForceMode.Force ? Time.deltaTime : 1);
}

public class Collider : Component
{
    public bool enabled = true, isTrigger;
    internal virtual Vector3 half => Vector3.zero;
    internal Vector3 min => transform.position - half;
    internal Vector3 max => transform.position + half;
}

public class SphereCollider : Collider
{
    public float radius = 0.5f;
    internal override Vector3 half => Vector3.one * radius;
}

public class BoxCollider : Collider
{
    public Vector3 size = Vector3.one;
    internal override Vector3 half => size / 2;
}

public static class Physics
{
    public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

    static IEnumerable<Collider> Colliders() => Object.Live<Collider>().Where(c => c.enabled);

    static float Gap(float c, float min, float max) => Math.Max(Math.Max(min - c, c - max), 0);

    public static Collider[] OverlapSphere(Vector3 c, float radius) =>
        Colliders().Where(k => {
            Vector3 min = k.min, max = k.max;
            var d = new Vector3(Gap(c.x, min.x, max.x), Gap(c.y, min.y, max.y), Gap(c.z, min.z, max.z));
            return d.magnitude <= radius;
        }).ToArray();

    static bool Overlap(Collider a, Collider b) =>
        a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

    internal static void Step()
    {
        var colliders = Colliders().ToArray();
        var onBody = colliders.Where(c => c.GetComponent<Rigidbody>()).ToHashSet();
        var ground = colliders.Where(c => !c.isTrigger && !onBody.Contains(c)).ToArray();
        foreach (var rb in Object.Live<Rigidbody>().ToArray()) {
            var v = rb.velocity + rb.pushed;
            rb.pushed = Vector3.zero;
            if (rb.useGravity) v += gravity * Time.deltaTime;
            v *= Math.Max(0, 1 - rb.drag * Time.deltaTime);
            if (rb.constraints.HasFlag(RigidbodyConstraints.FreezePositionX)) v.x = 0;
            if (rb.constraints.HasFlag(RigidbodyConstraints.FreezePositionY)) v.y = 0;
            if (rb.constraints.HasFlag(RigidbodyConstraints.FreezePositionZ)) v.z = 0;
            if (v != Vector3.zero) rb.transform.position += v * Time.deltaTime;
            var own = rb.GetComponent<Collider>();
            if (own && own.enabled && !own.isTrigger) {
                foreach (var g in ground.Where(g => Overlap(own, g) && own.transform.position.y > g.max.y)) {
                    rb.transform.position += Vector3.up * (g.max.y - own.min.y);
                    v.y = Math.Max(v.y, 0);
                }
            }
            rb.velocity = v;
        }
        var now = new HashSet<(Collider, Collider)>();
        foreach (var a in colliders)
            foreach (var b in colliders)
                if (a.isTrigger && a.gameObject != b.gameObject && (onBody.Contains(a) || onBody.Contains(b))
                    && !now.Contains((b, a)) && Overlap(a, b))
                    now.Add((a, b));
        foreach (var (a, b) in now.Where(pair => !touching.Contains(pair))) {
            foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) Host.Call(m, "OnTriggerEnter", b);
            foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToArray()) Host.Call(m, "OnTriggerEnter", a);
        }
        touching = now;
    }
}

public static class Time
{
    public static float deltaTime => 1 / 60f;
}

public enum KeyCode { W, A, S, D, Space, LeftShift, LeftControl, Mouse0 }

public static class Input
{
    internal static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
    static float Axis(KeyCode plus, KeyCode minus) => (now.Contains(plus) ? 1 : 0) - (now.Contains(minus) ? 1 : 0);
    public static float GetAxisRaw(string axis) => axis == "Horizontal" ? Axis(KeyCode.D, KeyCode.A) : Axis(KeyCode.W, KeyCode.S);
    public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
    public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && before.Contains(key);
    public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
}

public class Animator : Behaviour
{
    readonly Dictionary<string, bool> values = new Dictionary<string, bool>();
    public void SetBool(string name, bool value) => values[name] = value;
    public bool GetBool(string name) => values.TryGetValue(name, out var value) && value;
    public void SetTrigger(string name) => values[name] = true;
}

public class AudioClip : Object { }
public class Texture2D : Object { }
public class ScriptableObject : Object { }
public class SerializeField : Attribute { }
public class Space : Attribute { }
public class Header : Attribute { public Header(string header) { } }
