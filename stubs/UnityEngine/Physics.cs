// Stand-in for UnityEngine physics (Unity 4): colliders as world-space boxes for Raycast, and a plain
// fixed step for rigid bodies: velocity, gravity, drag, mass; a body stops at the boxes it meets and
// is sent OnCollisionEnter and OnTriggerEnter/Stay/Exit. Written for this project; it is not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1 }
    public enum RigidbodyConstraints { None = 0 }

    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        // Box in the collider's local space.
        internal virtual void LocalBox(out Vector3 center, out Vector3 half)
        {
            center = Vector3.zero;
            half = new Vector3(0.5f, 0.5f, 0.5f);
        }

        // World-space axis-aligned box of the transformed local box.
        internal void WorldBounds(out Vector3 min, out Vector3 max)
        {
            LocalBox(out Vector3 c, out Vector3 h);
            Affine m = m_GameObject.m_Transform.localToWorld;
            Vector3 wc = m.Point(c);
            float ex = Math.Abs(m.m00) * h.x + Math.Abs(m.m01) * h.y + Math.Abs(m.m02) * h.z;
            float ey = Math.Abs(m.m10) * h.x + Math.Abs(m.m11) * h.y + Math.Abs(m.m12) * h.z;
            float ez = Math.Abs(m.m20) * h.x + Math.Abs(m.m21) * h.y + Math.Abs(m.m22) * h.z;
            min = new Vector3(wc.x - ex, wc.y - ey, wc.z - ez);
            max = new Vector3(wc.x + ex, wc.y + ey, wc.z + ez);
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        Vector3 m_Size = Vector3.one;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        internal override void LocalBox(out Vector3 c, out Vector3 half)
        {
            c = m_Center;
            half = new Vector3(Math.Abs(m_Size.x) * 0.5f, Math.Abs(m_Size.y) * 0.5f, Math.Abs(m_Size.z) * 0.5f);
        }
    }

    public class CapsuleCollider : Collider
    {
        float m_Radius = 0.5f, m_Height = 2f;
        internal Vector3 m_Center = Vector3.zero;
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        internal override void LocalBox(out Vector3 c, out Vector3 half)
        {
            float r = Math.Abs(m_Radius);
            c = m_Center;
            // The capsule is treated as its bounding box for raycasts and the step, so rounded
            // ends and edges block as square corners, unlike Unity, which tests the true capsule
            // shape.
            half = new Vector3(r, Math.Max(Math.Abs(m_Height) * 0.5f, r), r);
        }
    }

    public class Rigidbody : Component
    {
        internal Vector3 m_Velocity = Vector3.zero;
        float m_Mass = 1f;
        internal float m_Drag;
        internal bool m_UseGravity = true, m_IsKinematic;
        RigidbodyConstraints m_Constraints;
        CollisionDetectionMode m_Mode;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        /// <summary>
        /// Constraints are only stored and the step never reads them, unlike Unity, where they
        /// freeze position or rotation axes.
        /// </summary>
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }
        /// <summary>
        /// The mode is only stored and the step moves every body the same way, unlike Unity, where
        /// Continuous sweeps fast bodies against static colliders.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode { get { return m_Mode; } set { m_Mode = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            float m = m_Mass > 0f ? m_Mass : 1f;
            m_Velocity += mode == ForceMode.Impulse ? force / m : force * (Time.fixedDeltaTime / m);
        }
    }

    public class Collision
    {
        readonly Collider m_Collider;
        internal Collision(Collider collider) { m_Collider = collider; }
        public Collider collider { get { return m_Collider; } }
    }

    public struct RaycastHit
    {
        Vector3 m_Point;
        internal Collider m_Collider;
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Collider collider { get { return m_Collider; } }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
        public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Cast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Cast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            return Cast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Cast(origin, direction, out hitInfo, distance, layerMask);
        }

        static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int mask)
        {
            hit = default(RaycastHit);
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude < 0.5f) return false;
            float best = float.PositiveInfinity;
            Collider bestCol = null;
            var list = Runtime.colliders;
            for (int i = 0; i < list.Count; i++)
            {
                Collider c = list[i];
                if (c.m_Destroyed || !c.enabled) continue;
                GameObject g = c.m_GameObject;
                if (((1 << g.m_Layer) & mask) == 0 || !g.InScene || !g.activeInHierarchy) continue;
                c.WorldBounds(out Vector3 min, out Vector3 max);
                if (Slab(origin, d, min, max, out float t) && t <= maxDistance && t < best) { best = t; bestCol = c; }
            }
            if (bestCol is null) return false;
            hit.point = origin + d * best;
            hit.m_Collider = bestCol;
            return true;
        }

        // Entry distance of the ray into the box; a ray starting inside the box does not hit it (as in Unity).
        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter)
        {
            double t0 = double.NegativeInfinity, t1 = double.PositiveInfinity;
            tEnter = 0f;
            if (!Axis(o.x, d.x, min.x, max.x, ref t0, ref t1)) return false;
            if (!Axis(o.y, d.y, min.y, max.y, ref t0, ref t1)) return false;
            if (!Axis(o.z, d.z, min.z, max.z, ref t0, ref t1)) return false;
            if (t0 < 0 || t0 > t1) return false;
            tEnter = (float)t0;
            return true;
        }

        static bool Axis(float o, float d, float min, float max, ref double t0, ref double t1)
        {
            if (Math.Abs(d) < 1e-12f) return o >= min && o <= max;
            double a = (min - o) / (double)d, b = (max - o) / (double)d;
            if (a > b) { double s = a; a = b; b = s; }
            if (a > t0) t0 = a;
            if (b < t1) t1 = b;
            return t0 <= t1;
        }

        // ---- the fixed step (Runtime runs it after FixedUpdate) ----

        // Pairs (body's collider, other collider) in touch or overlapping at the last step, in the
        // order they were met (messages go out in that order).
        static List<(Collider, Collider)> s_Touching = new List<(Collider, Collider)>();
        static List<(Collider, Collider)> s_Overlapping = new List<(Collider, Collider)>();

        struct Box { public Collider c; public Vector3 min, max; public bool moving; }
        const float Hair = 1e-4f;

        // Each non-kinematic body gains gravity, loses speed by drag and moves by its velocity, one
        // axis at a time (y, x, z). Moving bodies pass through one another; any other enabled
        // non-trigger box stops a body at its surface when the body's centre was still outside that
        // face, and the body's velocity is then zero. Triggers are boxes a body overlaps.
        internal static void Step(float dt)
        {
            var boxes = new List<Box>();
            foreach (Collider c in Runtime.colliders)
            {
                if (!Live(c)) continue;
                Rigidbody r = c.m_GameObject.rigidbody;
                var b = new Box { c = c, moving = r != null && !r.m_IsKinematic };
                c.WorldBounds(out b.min, out b.max);
                boxes.Add(b);
            }
            var touching = new List<(Collider, Collider)>();
            var overlapping = new List<(Collider, Collider)>();
            foreach (Rigidbody body in Runtime.bodies.ToArray())
            {
                GameObject g = body.m_GameObject;
                // Kinematic bodies are skipped here, so they neither move nor get trigger
                // messages, unlike Unity, where a kinematic body entering a trigger still raises
                // OnTriggerEnter.
                if (body.m_Destroyed || body.m_IsKinematic || !g.InScene || !g.activeInHierarchy) continue;
                if (body.m_UseGravity) body.m_Velocity += s_Gravity * dt;
                body.m_Velocity *= Math.Max(0f, 1f - body.m_Drag * dt);
                // Only the collider on the body's own object gives it a shape; colliders on its
                // children are left out by Own, unlike Unity, where they form one compound body.
                Collider c = g.collider;
                if (c is null || !Live(c)) { g.m_Transform.position += body.m_Velocity * dt; continue; }
                foreach (int a in new[] { 1, 0, 2 })
                {
                    float move = body.m_Velocity[a] * dt;
                    if (move == 0f) continue;
                    c.WorldBounds(out Vector3 min, out Vector3 max);
                    float centre = (min[a] + max[a]) * 0.5f;
                    Collider hit = null;
                    foreach (Box o in boxes)
                    {
                        // Other moving bodies are skipped, so two dynamic bodies pass through each
                        // other, unlike Unity, where they collide and push apart.
                        if (o.moving || o.c.isTrigger || c.isTrigger || Own(g, o.c) || !Across(a, min, max, o)) continue;
                        float gap = move > 0f ? o.min[a] - max[a] : o.max[a] - min[a];
                        // A body sunk wholly into a box's height (loot spawned in the ground) lands on its top.
                        bool outside = move > 0f ? centre <= o.min[a] : centre >= o.max[a] || a == 1 && min[a] > o.min[a] + Hair && max[a] < o.max[a];
                        if (outside && (move > 0f ? gap < move : gap > move)) { move = gap; hit = o.c; }
                    }
                    Vector3 p = g.m_Transform.position;
                    p[a] += move;
                    g.m_Transform.position = p;
                    if (hit is null) continue;
                    // All the velocity is cleared on any contact, so a body landing while sliding
                    // also loses its sideways speed, unlike Unity, which removes only the part
                    // along the contact normal and applies friction and bounce.
                    body.m_Velocity = Vector3.zero;
                    if (!touching.Contains((c, hit))) touching.Add((c, hit));
                }
                c.WorldBounds(out Vector3 bmin, out Vector3 bmax);
                foreach (Box o in boxes)
                    if ((c.isTrigger || o.c.isTrigger) && !Own(g, o.c) && Across(-1, bmin, bmax, o)) overlapping.Add((c, o.c));
            }
            var touched = new HashSet<(Collider, Collider)>(s_Touching);
            var overlapped = new HashSet<(Collider, Collider)>(s_Overlapping);
            var overlaps = new HashSet<(Collider, Collider)>(overlapping);
            // Only OnCollisionEnter is sent for touching pairs, unlike Unity, which also sends
            // OnCollisionStay and OnCollisionExit.
            foreach (var p in touching)
                if (!touched.Contains(p)) { Send(p.Item1, "OnCollisionEnter", new Collision(p.Item2)); Send(p.Item2, "OnCollisionEnter", new Collision(p.Item1)); }
            foreach (var p in overlapping)
            {
                string m = overlapped.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(p.Item1, m, p.Item2); Send(p.Item2, m, p.Item1);
            }
            foreach (var p in s_Overlapping)
                if (!overlaps.Contains(p)) { Send(p.Item1, "OnTriggerExit", p.Item2); Send(p.Item2, "OnTriggerExit", p.Item1); }
            s_Touching = touching;
            s_Overlapping = overlapping;
        }

        static bool Live(Collider c)
        {
            return !c.m_Destroyed && c.enabled && c.m_GameObject.InScene && c.m_GameObject.activeInHierarchy;
        }

        // The collider belongs to the body's own object or one of its children.
        static bool Own(GameObject g, Collider c)
        {
            for (Transform t = c.m_GameObject.m_Transform; !(t is null); t = t.m_Parent)
                if (t.m_GameObject == g) return true;
            return false;
        }

        // The boxes overlap on every axis but a (by more than a hair, so touching faces do not count).
        static bool Across(int a, Vector3 min, Vector3 max, Box o)
        {
            for (int i = 0; i < 3; i++)
                if (i != a && (min[i] >= o.max[i] - Hair || max[i] <= o.min[i] + Hair)) return false;
            return true;
        }

        static void Send(Collider c, string message, object arg)
        {
            if (!c.m_Destroyed) c.m_GameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
