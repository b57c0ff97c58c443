// Stand-in for the Unity engine (UnityEngine): Physics, Collider, BoxCollider, Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>World-space axis-aligned bounds; false when this collider has no shape.</summary>
        internal virtual bool GetWorldBox(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
        internal bool Live => this && enabled && gameObject.activeInHierarchy;
    }

    /// <summary>A box of <c>size</c> around the transform's position, scaled by the parents' scales and
    /// enclosed in an axis-aligned box after rotation.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
        internal override bool GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 s = Vector3.one;
            for (Transform p = t; p != null; p = p.parent) s = Vector3.Scale(s, p.localScale);
            Vector3 h = Vector3.Scale(size, s) * 0.5f;
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(h.x, 0f, 0f), ay = r * new Vector3(0f, h.y, 0f), az = r * new Vector3(0f, 0f, h.z);
            Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            // This stub always centres the box on the transform's position, unlike Unity's
            // BoxCollider, which also shifts it by its center offset.
            Vector3 c = t.position;
            min = c - e; max = c + e;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>The rotation of the body, i.e. of its transform.</summary>
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject go in new List<GameObject>(Engine.AllGameObjects()))
            {
                if (!go || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>()) if (c.Live) yield return c;
            }
        }

        // Slab test; a ray starting inside a box does not hit it (as in Unity).
        static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float dist)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            dist = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(di) < 1e-12f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            dist = tmin;
            return true;
        }

        static List<RaycastHit> Hits(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0f) return hits;
            foreach (Collider c in Colliders(layerMask))
                if (c.GetWorldBox(out Vector3 min, out Vector3 max) && RayBox(origin, d, min, max, out float t) && t <= distance)
                    hits.Add(new RaycastHit { collider = c, point = origin + d * t, distance = t });
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        /// <summary>Nearest hit of enabled colliders on active objects whose layer bit is in layerMask.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            var hits = Hits(origin, direction, distance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
        /// <summary>Every hit, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask) => Hits(origin, direction, distance, layermask).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (!c.GetWorldBox(out Vector3 min, out Vector3 max)) continue;
                // This stub tests the sphere against the axis-aligned box around the collider, so
                // a rotated box is matched from farther away than in Unity, which tests the
                // collider's own shape.
                Vector3 q = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
                if ((q - position).sqrMagnitude <= radius * radius) list.Add(c);
            }
            return list.ToArray();
        }

        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        static bool HasBody(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent) if (t.GetComponent<Rigidbody>() != null) return true;
            return false;
        }

        /// <summary>Called by the frame loop once per frame after FixedUpdate: for every pair of live colliders
        /// whose boxes start to overlap (and where at least one has a Rigidbody on itself or a parent),
        /// sends OnTriggerEnter(other) to both objects.</summary>
        public static void UpdateTriggers()
        {
            var live = new List<(Collider c, Vector3 min, Vector3 max, bool body)>();
            foreach (Collider c in Colliders(~0))
                if (c.GetWorldBox(out Vector3 min, out Vector3 max)) live.Add((c, min, max, HasBody(c)));
            var now = new HashSet<(Collider, Collider)>();
            var enter = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i]; var b = live[j];
                    // This stub has no isTrigger check, so any overlapping pair with a body
                    // counts, and it only sends enter, unlike Unity, which needs one of the two
                    // colliders to be a trigger and also sends OnTriggerStay and OnTriggerExit.
                    if (a.c.gameObject == b.c.gameObject || !(a.body || b.body)) continue;
                    if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
                    var key = (a.c, b.c);
                    now.Add(key);
                    if (!_touching.Contains(key) && !_touching.Contains((b.c, a.c))) enter.Add(key);
                }
            _touching = now;
            foreach (var (a, b) in enter)
            {
                if (a.Live && b.Live) a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                if (a.Live && b.Live) b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>Forgets which colliders were touching (for Engine.Reset).</summary>
        internal static void ResetTriggers() => _touching.Clear();
    }
}
