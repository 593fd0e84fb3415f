// Stand-in for the Unity engine (not Unity's code): plain physics and particles. Bodies move by
// their velocity (no gravity, no collision response); colliders are world axis-aligned boxes whose
// first overlap sends the trigger or collision messages; colliding particles fly along the
// system's forward to the first collider on that line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse,
    }

    public sealed class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) velocity += force / mass * (mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime);
        }

        /// <summary>The linear part only: there is no rotation.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

        /// <summary>Pushes away from a point below the explosion by upwardsModifier, weaker with distance.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
        {
            Vector3 d = transform.position - explosionPosition;
            if (d.magnitude > explosionRadius) return;
            AddForce((d + Vector3.up * upwardsModifier).normalized * explosionForce * (1f - d.magnitude / explosionRadius));
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        protected abstract Bounds LocalBounds { get; }

        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();

        /// <summary>World axis-aligned box around the transformed local bounds.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds l = LocalBounds, b = new Bounds(transform.TransformPoint(l.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = Vector3.Scale(l.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1));
                    b.Encapsulate(transform.TransformPoint(l.center + corner));
                }
                return b;
            }
        }

        internal bool Live => this && enabled && gameObject.activeInHierarchy;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        protected override Bounds LocalBounds => new Bounds(center, size);
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        protected override Bounds LocalBounds => sharedMesh.bounds;
    }

    public sealed class Mesh : Object
    {
        public Bounds bounds;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        private readonly ContactPoint contact;

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;

        internal Collision(Collider other, Collider self)
        {
            collider = other;
            contact.point = other.bounds.ClosestPoint(self.bounds.center);
        }

        public ContactPoint GetContact(int index) => contact;
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            All<Collider>().Where(c => c.Live && Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius).ToArray();

        internal static T[] All<T>() =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal static void Step()
        {
            foreach (Rigidbody rb in All<Rigidbody>().Where(rb => !rb.isKinematic))
            {
                rb.transform.position += rb.velocity * Time.fixedDeltaTime;
            }
            foreach (ParticleSystem ps in All<ParticleSystem>())
            {
                ps.Step();
            }
            Collider[] cols = All<Collider>().Where(c => c.Live).ToArray();
            Bounds[] bounds = cols.Select(c => c.bounds).ToArray();
            Rigidbody[] bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
            {
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (bodies[i] == bodies[j] || !bounds[i].Intersects(bounds[j]) || !a.Live || !b.Live) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.SendTo(a.gameObject, "OnTriggerEnter", b);
                        Engine.SendTo(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Engine.SendTo(a.gameObject, "OnCollisionEnter", new Collision(b, a));
                        Engine.SendTo(b.gameObject, "OnCollisionEnter", new Collision(a, b));
                    }
                }
            }
            touching = now;
        }

        /// <summary>Distance along the ray to where it enters the box, or -1 if it misses.</summary>
        internal static float Enter(Bounds b, Vector3 origin, Vector3 dir)
        {
            float t0 = 0f, t1 = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float a = (b.min[i] - origin[i]) / dir[i], c = (b.max[i] - origin[i]) / dir[i];
                t0 = MathF.Max(t0, MathF.Min(a, c));
                t1 = MathF.Min(t1, MathF.Max(a, c));
            }
            return t0 <= t1 ? t0 : -1f;
        }
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public sealed class ConfigurableJoint : Component
    {
        public SoftJointLimit linearLimit;
    }

    public struct ParticleCollisionEvent
    {
    }

    public sealed class ParticleSystem : Component
    {
        private float rate = 10f;
        private int bursts;
        private bool collides;
        [NonSerialized] private float pending;
        [NonSerialized] private GameObject hit;
        [NonSerialized] private readonly List<ParticleCollisionEvent> events = new List<ParticleCollisionEvent>();

        public EmissionModule emission => new EmissionModule(this);
        public CollisionModule collision => new CollisionModule(this);

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public float rateOverTime { get => ps.rate; set => ps.rate = value; }
            public int burstCount { get => ps.bursts; set => ps.bursts = value; }
        }

        /// <summary>Off by default.</summary>
        public struct CollisionModule
        {
            private readonly ParticleSystem ps;

            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get => ps.collides; set => ps.collides = value; }
        }

        /// <summary>This fixed step's collision events on go.</summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            if (go == hit) collisionEvents.AddRange(events);
            return collisionEvents.Count;
        }

        /// <summary>rateOverTime x step particles go to the first non-trigger collider ahead.</summary>
        internal void Step()
        {
            events.Clear();
            hit = null;
            if (!collides) return;
            pending += rate * Time.fixedDeltaTime;
            int n = (int)pending;
            pending -= n;
            Collider first = Physics.All<Collider>().Where(c => c.Live && !c.isTrigger)
                .Select(c => (c, t: Physics.Enter(c.bounds, transform.position, transform.forward)))
                .Where(x => x.t >= 0f).OrderBy(x => x.t).Select(x => x.c).FirstOrDefault();
            if (n == 0 || first == null) return;
            hit = first.gameObject;
            events.AddRange(new ParticleCollisionEvent[n]);
            Engine.SendTo(hit, "OnParticleCollision", gameObject);
        }
    }
}
