// Stand-in for the Unity engine, not Unity's code: box colliders, point/area/ray queries that honour
// layer masks, and the trigger and collision messages. There is no physics solver: the only
// response is that a body with a Rigidbody2D is moved back out of the solid colliders it runs into.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        /// <summary>
        /// The layer names here are a fixed table. Unity reads them from the project's tag and
        /// layer settings. An unknown name gives -1 from NameToLayer in both.
        /// </summary>
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Wornground", 8 }
        };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            return layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool Live
        {
            get { return !destroyed && enabled && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);

        internal override Bounds WorldBounds
        {
            get
            {
                // The box is not turned by the transform's rotation. It stays axis-aligned and is
                // only scaled by lossyScale, whereas Unity rotates a BoxCollider2D with its
                // object.
                Vector3 s = transform.lossyScale;
                Vector3 center = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
                return new Bounds(center, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    /// <summary>Marks a body that solid colliders keep out (no velocities or forces).</summary>
    public class Rigidbody2D : Component
    {
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        // The project's layer collision matrix: worn ground only marks the floor and stops nothing.
        static readonly int noCollisionLayers = 1 << LayerMask.NameToLayer("Wornground");

        static List<Collider2D> Colliders(int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                    continue;
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                    if (c.enabled)
                        list.Add(c);
            }
            return list;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapPointAll(point, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).FindAll(c => c.WorldBounds.Contains(point)).ToArray();
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Bounds area = new Bounds((Vector3)(pointA + pointB) * 0.5f,
                new Vector3(Math.Abs(pointA.x - pointB.x), Math.Abs(pointA.y - pointB.y), 0));
            foreach (Collider2D c in Colliders(layerMask))
                if (Overlap(c.WorldBounds, area, true))
                    return c;
            return null;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.magnitude > 1e-6f ? direction * (1f / direction.magnitude) : Vector2.zero;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                float? t = Entry(c.WorldBounds, origin, dir, distance);
                if (t.HasValue)
                    hits.Add(new RaycastHit2D { collider = c, distance = t.Value });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>Distance along the ray at which it enters the box (0 when it starts inside).</summary>
        static float? Entry(Bounds box, Vector2 origin, Vector2 dir, float distance)
        {
            if (box.Contains(origin))
                return 0f;
            float near = 0f, far = distance;
            float[] o = { origin.x, origin.y }, d = { dir.x, dir.y };
            float[] lo = { box.min.x, box.min.y }, hi = { box.max.x, box.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return null;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                    return null;
            }
            return near;
        }

        static bool Overlap(Bounds a, Bounds b, bool inclusive)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            if (inclusive)
                return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y;
            return aMin.x < bMax.x && aMax.x > bMin.x && aMin.y < bMax.y && aMax.y > bMin.y;
        }

        /// <summary>Moves each body with a Rigidbody2D out of every other solid collider its solid
        /// collider overlaps, along the axis of least overlap. Returns the pairs moved apart.</summary>
        static HashSet<(Collider2D, Collider2D)> Separate(List<Collider2D> all)
        {
            HashSet<(Collider2D, Collider2D)> separated = new HashSet<(Collider2D, Collider2D)>();
            bool Solid(Collider2D c) { return !c.isTrigger && (noCollisionLayers & (1 << c.gameObject.layer)) == 0; }
            foreach (Collider2D a in all)
            {
                if (!Solid(a) || a.GetComponent<Rigidbody2D>() == null)
                    continue;
                foreach (Collider2D b in all)
                {
                    if (!Solid(b) || b.gameObject == a.gameObject)
                        continue;
                    Bounds p = a.WorldBounds, q = b.WorldBounds;
                    if (!Overlap(p, q, false))
                        continue;
                    float left = p.max.x - q.min.x, right = q.max.x - p.min.x, down = p.max.y - q.min.y, up = q.max.y - p.min.y;
                    float dx = left < right ? -left : right, dy = down < up ? -down : up;
                    a.transform.position += Math.Abs(dx) < Math.Abs(dy) ? new Vector3(dx, 0, 0) : new Vector3(0, dy, 0);
                    separated.Add((a, b));
                    separated.Add((b, a));
                }
            }
            return separated;
        }

        /// <summary>Each frame, after moving bodies out of solids: OnTriggerEnter2D to both objects
        /// when two colliders start to overlap and one is a trigger; OnCollisionStay2D while two solid
        /// colliders overlap or touch.</summary>
        internal static void SendContactMessages()
        {
            List<Collider2D> all = Colliders(~0);
            HashSet<(Collider2D, Collider2D)> separated = Separate(all);
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> staying = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject)
                        continue;
                    // Pairs are reported whether or not either object has a Rigidbody2D, both here
                    // and for solid pairs below. In Unity two colliders raise contact messages
                    // only when at least one of them is attached to a Rigidbody2D.
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (!Overlap(a.WorldBounds, b.WorldBounds, false))
                            continue;
                        now.Add((a, b));
                        if (!touching.Contains((a, b)))
                            entered.Add((a, b));
                    }
                    else if (separated.Contains((a, b)) || Overlap(a.WorldBounds, b.WorldBounds, true))
                        staying.Add((a, b));
                }
            touching.Clear();
            touching.UnionWith(now);
            // Only OnTriggerEnter2D and OnCollisionStay2D are sent. Unity also sends
            // OnTriggerStay2D, OnTriggerExit2D, OnCollisionEnter2D and OnCollisionExit2D.
            foreach ((Collider2D a, Collider2D b) in entered)
            {
                if (a.Live && b.Live)
                    Messages.Send(a.gameObject, "OnTriggerEnter2D", b, true, SendMessageOptions.DontRequireReceiver);
                if (a.Live && b.Live)
                    Messages.Send(b.gameObject, "OnTriggerEnter2D", a, true, SendMessageOptions.DontRequireReceiver);
            }
            foreach ((Collider2D a, Collider2D b) in staying)
            {
                if (a.Live && b.Live)
                    Messages.Send(a.gameObject, "OnCollisionStay2D", new Collision2D { collider = b }, true, SendMessageOptions.DontRequireReceiver);
                if (a.Live && b.Live)
                    Messages.Send(b.gameObject, "OnCollisionStay2D", new Collision2D { collider = a }, true, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void Forget(Component c)
        {
            if (c is Collider2D col)
                touching.RemoveWhere(p => ReferenceEquals(p.Item1, col) || ReferenceEquals(p.Item2, col));
        }

        internal static void Clear()
        {
            touching.Clear();
        }
    }
}
