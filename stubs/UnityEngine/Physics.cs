// Stands in for the engine's physics: colliders, rigidbodies and a plain per-step box overlap check that sends trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each Step moves awake rigidbodies by gravity and velocity and builds world boxes for enabled
    /// box colliders. It pairs each box that has a rigidbody with the overlapping boxes and lifts
    /// bodies that sink into solid boxes from above. It then compares the pairs with those of the
    /// last step and sends Enter, Stay or Exit messages through Deliver.
    /// </summary>
    public class Collider : Component
    {
        bool enabledFlag = true;

        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationY = 32
    }

    public enum ForceMode { Acceleration = 5 }

    public class Rigidbody : Component
    {
        internal bool sleeping;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        public void Sleep() { sleeping = true; }
        public void WakeUp() { sleeping = false; }

        // An acceleration changes the velocity over one physics step.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity = velocity + force * Time.fixedDeltaTime;
        }

        internal bool Frozen(RigidbodyConstraints axis) { return (constraints & axis) != 0; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        internal Collision(Collider other, Vector3 point)
        {
            collider = other;
            contacts = new[] { new ContactPoint { point = point } };
        }

        public Collider collider { get; private set; }
        public ContactPoint[] contacts { get; private set; }
    }

    public static class Physics
    {
        static readonly HashSet<int> ignoredLayers = new HashSet<int>();

        /// <summary>
        /// The pair is only recorded; Step never reads it, so these layers still collide here,
        /// unlike Unity.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) ignoredLayers.Add(key);
            else ignoredLayers.Remove(key);
        }

        sealed class Contact
        {
            internal Collider a, b;          // a belongs to a rigidbody
            internal GameObject toA, toB;    // who hears about it on each side
            internal bool trigger;
            internal Vector3 point;
        }

        static Dictionary<long, Contact> touching = new Dictionary<long, Contact>();

        internal static void Clear() { touching.Clear(); }

        static long Key(Contact c) { return (long)c.a.id << 32 | (uint)c.b.id; }

        static bool Live(Component c) { return !c.destroyed && c.gameObject.inScene && c.gameObject.activeInHierarchy; }

        internal static void Step(float dt)
        {
            // (a) gravity and velocity move the awake bodies
            foreach (Rigidbody rb in Player.rigidbodies.ToArray())
            {
                if (!Live(rb) || rb.sleeping)
                    continue;
                Vector3 v = rb.velocity;
                if (rb.useGravity)
                    v.y -= 9.81f * dt;
                if (rb.Frozen(RigidbodyConstraints.FreezePositionX)) v.x = 0;
                if (rb.Frozen(RigidbodyConstraints.FreezePositionY)) v.y = 0;
                if (rb.Frozen(RigidbodyConstraints.FreezePositionZ)) v.z = 0;
                rb.velocity = v;
                rb.transform.position = rb.transform.position + v * dt;
            }

            // (b) world axis-aligned boxes of the enabled colliders of active objects
            var cols = new List<BoxCollider>();
            foreach (Collider c in Player.colliders)
                if (c is BoxCollider && c.enabled && Live(c))
                    cols.Add((BoxCollider)c);
            int n = cols.Count;
            var min = new Vector3[n];
            var max = new Vector3[n];
            var body = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                Transform t = cols[i].transform;
                Vector3 scale = t.lossyScale;
                Vector3 centre = t.position;
                // Boxes ignore rotation and have no centre offset here, unlike Unity's oriented
                // BoxCollider.
                Vector3 s = Vector3.Scale(cols[i].size, scale);
                Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
                min[i] = centre - half;
                max[i] = centre + half;
                for (Transform up = t; up != null && body[i] == null; up = up.parent)
                {
                    Rigidbody rb = up.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                        body[i] = rb;
                }
            }

            var now = new Dictionary<long, Contact>();
            var order = new List<Contact>();
            var lift = new Dictionary<Rigidbody, float>();
            for (int i = 0; i < n; i++)
            {
                if (body[i] == null)
                    continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || body[j] == body[i] || (body[j] != null && j < i))
                        continue;
                    if (min[i].x > max[j].x || max[i].x < min[j].x || min[i].y > max[j].y || max[i].y < min[j].y
                        || min[i].z > max[j].z || max[i].z < min[j].z)
                        continue;
                    var c = new Contact
                    {
                        a = cols[i], b = cols[j],
                        toA = body[i].gameObject, toB = body[j] != null ? body[j].gameObject : cols[j].gameObject,
                        trigger = cols[i].isTrigger || cols[j].isTrigger,
                        point = new Vector3((Math.Max(min[i].x, min[j].x) + Math.Min(max[i].x, max[j].x)) / 2,
                            (Math.Max(min[i].y, min[j].y) + Math.Min(max[i].y, max[j].y)) / 2,
                            (Math.Max(min[i].z, min[j].z) + Math.Min(max[i].z, max[j].z)) / 2)
                    };
                    now[Key(c)] = c;
                    order.Add(c);

                    // (c) a body sinking into a solid collider from above is put back on top of it
                    Rigidbody rb = body[i];
                    // Only overlaps from above are resolved; Unity also separates bodies sideways
                    // and from below.
                    if (!c.trigger && !rb.Frozen(RigidbodyConstraints.FreezePositionY)
                        && (min[i].y + max[i].y) / 2 >= max[j].y)
                    {
                        float dy = max[j].y - min[i].y, old;
                        if (!lift.TryGetValue(rb, out old) || dy > old)
                            lift[rb] = dy;
                    }
                }
            }

            foreach (var pair in lift)
            {
                Rigidbody rb = pair.Key;
                rb.transform.position = rb.transform.position + new Vector3(0, pair.Value, 0);
                Vector3 v = rb.velocity;
                if (v.y < 0)
                    v.y = 0;
                rb.velocity = v;
            }

            Dictionary<long, Contact> before = touching;
            touching = now;
            foreach (Contact c in order)
            {
                Contact old;
                bool stay = before.TryGetValue(Key(c), out old) && old.trigger == c.trigger;
                Send(c, stay ? "Stay" : "Enter");
            }
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key))
                    Send(pair.Value, "Exit");
        }

        static void Send(Contact c, string phase)
        {
            if (c.trigger)
            {
                c.toA.Deliver("OnTrigger" + phase, c.b);
                c.toB.Deliver("OnTrigger" + phase, c.a);
            }
            else
            {
                c.toA.Deliver("OnCollision" + phase, new Collision(c.b, c.point));
                c.toB.Deliver("OnCollision" + phase, new Collision(c.a, c.point));
            }
        }
    }
}
