// Stand-in for Unity's 2D physics: rigidbodies move by velocity and gravity, colliders overlap, trigger messages; no solid response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Solid" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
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
        public float gravityScale = 1f;
        public bool freezeRotation;
        public bool isKinematic;
        [NonSerialized] bool sleeping;
        Vector2 vel;
        [NonSerialized] Vector2 force;

        public Vector2 velocity { get => vel; set { vel = value; if (value != Vector2.zero) sleeping = false; } }
        public void Sleep() { sleeping = true; vel = Vector2.zero; }
        public void WakeUp() => sleeping = false;
        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            sleeping = false;
            if (mode == ForceMode2D.Impulse) vel += f / mass;
            else force += f;
        }

        internal void Simulate(float dt)
        {
            if (sleeping) { force = Vector2.zero; return; }
            if (!isKinematic)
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

        internal struct Shape
        {
            public Vector2 center, half;
            public float radius;
            public bool circle;
        }
        internal Shape GetShape() => new Shape { center = Center, half = HalfExtents, radius = (this as CircleCollider2D)?.WorldRadius ?? 0, circle = this is CircleCollider2D };

        internal static bool Overlaps(Shape a, Shape b)
        {
            if (a.circle && b.circle) return (a.center - b.center).magnitude <= a.radius + b.radius;
            if (b.circle) (a, b) = (b, a);
            if (a.circle)
            {
                Vector2 p = a.center, min = b.center - b.half, max = b.center + b.half;
                var nearest = new Vector2(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y));
                return (p - nearest).magnitude <= a.radius;
            }
            return Math.Abs(a.center.x - b.center.x) <= a.half.x + b.half.x && Math.Abs(a.center.y - b.center.y) <= a.half.y + b.half.y;
        }

        public bool IsTouchingLayers(int layerMask = -1)
        {
            if (!Live) return false;
            var me = GetShape();
            var body = attachedRigidbody;
            return Physics2D.Colliders().Any(o => o != this && (layerMask & (1 << o.gameObject.layer)) != 0
                && Physics2D.CanTouch(body, o.attachedRigidbody) && Overlaps(me, o.GetShape()));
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
                // A rotated box is widened to the axis-aligned bounds of its corners, so Overlaps
                // tests those bounds rather than the turned box as Unity does; a 1 by 1 box at 45
                // degrees gets half extents of about 0.707 on each axis instead of 0.5.
                float a = transform.eulerAngles.z * Mathf.Deg2Rad, cos = Math.Abs((float)Math.Cos(a)), sin = Math.Abs(Mathf.Sin(a));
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
            var shapes = cols.Select(c => c.GetShape()).ToList();
            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    // Pairs where neither collider is a trigger are skipped, so
                    // OnCollisionEnter2D, OnCollisionStay2D and OnCollisionExit2D are never sent
                    // in this stub, unlike Unity.
                    if (!cols[i].isTrigger && !cols[j].isTrigger) continue;
                    if (!CanTouch(bodies[i], bodies[j])) continue;
                    if (Collider2D.Overlaps(shapes[i], shapes[j])) now.Add((cols[i], cols[j]));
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

        internal static bool CanTouch(Rigidbody2D a, Rigidbody2D b) => (a != null || b != null) && a != b;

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
