// Stand-in for Unity's 2D physics: rigidbodies move by velocity and gravity, colliders overlap, trigger messages; no solid response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Solid" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float gravityScale = 1f;
        public float angularVelocity;
        public bool freezeRotation;
        public RigidbodyType2D bodyType;
        [NonSerialized] bool sleeping;
        Vector2 vel;
        [NonSerialized] Vector2 force;

        public Vector2 velocity { get => vel; set { vel = value; if (value != Vector2.zero) sleeping = false; } }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public void Sleep() { sleeping = true; vel = Vector2.zero; angularVelocity = 0; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;
        public bool IsAwake() => !sleeping;
        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            sleeping = false;
            if (mode == ForceMode2D.Impulse) vel += f / mass;
            else force += f;
        }
        public void MovePosition(Vector2 p) => position = p;

        internal void Simulate(float dt)
        {
            if (bodyType == RigidbodyType2D.Static || sleeping) { force = Vector2.zero; return; }
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                vel += (Physics2D.gravity * gravityScale + force / mass) * dt;
                vel *= 1f / (1f + dt * drag);
            }
            force = Vector2.zero;
            transform.position += (Vector3)(vel * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>() ?? gameObject.GetComponent<Rigidbody2D>();
        internal bool Live => !destroyed && enabledCalled && gameObject.activeInHierarchy;
        internal Vector2 Center => transform.TransformPoint(offset);
        internal abstract Vector2 HalfExtents { get; }
        public Bounds bounds => new Bounds(Center, HalfExtents * 2f);

        internal bool Overlaps(Collider2D o)
        {
            if (this is CircleCollider2D a && o is CircleCollider2D b)
                return (a.Center - b.Center).magnitude <= a.WorldRadius + b.WorldRadius;
            if (this is CircleCollider2D c1) return CircleBox(c1, o);
            if (o is CircleCollider2D c2) return CircleBox(c2, this);
            return bounds.Intersects(o.bounds);
        }
        static bool CircleBox(CircleCollider2D c, Collider2D box)
        {
            Vector2 p = c.Center, min = box.bounds.min, max = box.bounds.max;
            var nearest = new Vector2(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y));
            return (p - nearest).magnitude <= c.WorldRadius;
        }

        public bool IsTouchingLayers(int layerMask = -1) =>
            Live && Physics2D.Colliders().Any(o => o != this && (layerMask & (1 << o.gameObject.layer)) != 0 && Overlaps(o));
        public bool IsTouching(Collider2D other) => Live && other != null && other.Live && Overlaps(other);
        public bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfExtents
        {
            get
            {
                var s = transform.lossyScale;
                float hx = Math.Abs(size.x * s.x) / 2, hy = Math.Abs(size.y * s.y) / 2;
                float a = transform.eulerAngles.z * Mathf.Deg2Rad, cos = Math.Abs(Mathf.Cos(a)), sin = Math.Abs(Mathf.Sin(a));
                return new Vector2(cos * hx + sin * hy, sin * hx + cos * hy);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2 HalfExtents => new Vector2(WorldRadius, WorldRadius);
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static IEnumerable<Collider2D> Colliders() => EngineHost.live.OfType<Collider2D>().Where(c => c.Live);

        internal static void Step(float dt)
        {
            foreach (var body in EngineHost.live.OfType<Rigidbody2D>().ToList())
                if (!body.destroyed && body.gameObject.activeInHierarchy) body.Simulate(dt);

            var cols = Colliders().ToList();
            var bodies = cols.Select(c => c.attachedRigidbody).ToList();
            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (a, b) = (cols[i], cols[j]);
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]) continue;
                    if (a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var pair in contacts.Keys.Except(now).ToList())
            {
                contacts.Remove(pair);
                Notify(pair.Item1, pair.Item2, "OnTriggerExit2D");
            }
            foreach (var pair in now)
            {
                bool stay = contacts.ContainsKey(pair);
                contacts[pair] = true;
                Notify(pair.Item1, pair.Item2, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
        }

        static void Notify(Collider2D a, Collider2D b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        static void Send(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            EngineHost.Send(self.gameObject, message, other, true);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
                EngineHost.Send(body.gameObject, message, other, true);
        }
    }
}
