// Stand-in for Unity's Physics and LayerMask: simple integration, overlap tests and contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        // the project's layer table; a name not in it gets the next free user layer
        static readonly string[] names = {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Players", "Projectiles", "Powerups", "DestructibleHazards", "Decorations", "Plane", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (names)
            {
                int i = Array.IndexOf(names, layerName);
                if (i >= 0) return i;
                for (i = 8; i < 32; i++)
                    if (names[i] == "") { names[i] = layerName; return i; }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) m |= 1 << l;
            }
            return m;
        }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        struct Shape
        {
            public Collider col;
            public Rigidbody body;
            public Vector3 c, half;
            public Quaternion rot;
            public float r;      // < 0: box
            public bool box { get { return r < 0; } }
            public float bound { get { return box ? half.magnitude : r; } }
            public Vector3 Axis(int i) { return rot * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward); }
        }

        class Pair { public Collider a, b; public bool trigger; }
        static Dictionary<long, Pair> contacts = new Dictionary<long, Pair>();
        static readonly HashSet<long> ignored = new HashSet<long>();

        // the pair gets no contact messages and no push
        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
        }

        static Shape ShapeOf(Collider c)
        {
            Shape s = new Shape();
            s.col = c;
            s.body = c.attachedRigidbody;
            c.Shape(out s.c, out s.rot, out s.half, out s.r);
            return s;
        }

        static Shape Sphere(Vector3 c, float r)
        {
            Shape s = new Shape();
            s.c = c; s.r = Mathf.Max(r, 0); s.rot = Quaternion.identity;
            return s;
        }

        static List<Shape> ActiveShapes(int mask)
        {
            List<Shape> l = new List<Shape>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (mask & (1 << c.gameObject.layer)) != 0) l.Add(ShapeOf(c));
            return l;
        }

        static Vector3 Closest(Shape b, Vector3 p)
        {
            Vector3 q = b.c;
            for (int i = 0; i < 3; i++)
            {
                Vector3 ax = b.Axis(i);
                q += ax * Mathf.Clamp(Vector3.Dot(p - b.c, ax), -b.half[i], b.half[i]);
            }
            return q;
        }

        // true when a and b overlap (touching is not enough unless slop > 0); n points from a to b, depth is the push needed to separate
        static bool Overlap(Shape a, Shape b, float slop, out Vector3 n, out float depth, out Vector3 point)
        {
            n = Vector3.up; depth = 0; point = a.c;
            Vector3 t = b.c - a.c;
            if (t.magnitude > a.bound + b.bound + slop) return false;
            if (!a.box && !b.box)
            {
                float d = t.magnitude;
                depth = a.r + b.r - d;
                if (Apart(depth, slop)) return false;
                if (d > 1e-6f) n = t / d;
                point = a.c + n * a.r;
                return true;
            }
            if (!a.box)
            {
                bool hit = Overlap(b, a, slop, out n, out depth, out point);
                n = -n;
                return hit;
            }
            if (!b.box)
            {
                Vector3 q = Closest(a, b.c), d = b.c - q;
                float dist = d.magnitude;
                point = q;
                if (dist > 1e-6f)
                {
                    depth = b.r - dist; n = d / dist;
                    return !Apart(depth, slop);
                }
                // centre inside the box: leave through the nearest face
                float best = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    float l = Vector3.Dot(b.c - a.c, a.Axis(i)), gap = a.half[i] - Mathf.Abs(l);
                    if (gap < best) { best = gap; n = a.Axis(i) * (l < 0 ? -1 : 1); }
                }
                depth = b.r + best;
                return true;
            }
            // box-box: separating axis test
            List<Vector3> axes = new List<Vector3>();
            for (int i = 0; i < 3; i++) { axes.Add(a.Axis(i)); axes.Add(b.Axis(i)); }
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    Vector3 x = Vector3.Cross(a.Axis(i), b.Axis(j));
                    if (x.sqrMagnitude > 1e-6f) axes.Add(x.normalized);
                }
            depth = float.MaxValue;
            foreach (Vector3 l in axes)
            {
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++)
                {
                    ra += a.half[i] * Mathf.Abs(Vector3.Dot(a.Axis(i), l));
                    rb += b.half[i] * Mathf.Abs(Vector3.Dot(b.Axis(i), l));
                }
                float s = Vector3.Dot(t, l), o = ra + rb - Mathf.Abs(s);
                if (Apart(o, slop)) return false;
                if (o < depth) { depth = o; n = s < 0 ? -l : l; }
            }
            point = (Closest(a, b.c) + Closest(b, a.c)) * 0.5f;
            return true;
        }

        static bool Apart(float depth, float slop) { return slop > 0 ? depth < -slop : depth <= 0; }

        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            Shape probe = Sphere(position, radius);
            List<Collider> hits = new List<Collider>();
            Vector3 n, p; float d;
            foreach (Shape s in ActiveShapes(layerMask))
                if (Overlap(probe, s, 0, out n, out d, out p)) hits.Add(s.col);
            return hits.ToArray();
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance) { return SphereCastAll(ray, radius, maxDistance, DefaultRaycastLayers); }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 o = ray.origin, dir = ray.direction;
            if (dir == Vector3.zero) return hits.ToArray();
            foreach (Shape s in ActiveShapes(layerMask))
            {
                float t;
                Vector3 normal;
                if (!Sweep(s, o, dir, radius, out t, out normal) || t > maxDistance) continue;
                RaycastHit h = new RaycastHit();
                h.collider = s.col; h.distance = t;
                if (t > 0) h.point = s.box ? Closest(s, o + dir * t) : s.c + normal * s.r;
                hits.Add(h);
            }
            return hits.ToArray();
        }

        // first distance along the ray where a sphere of radius r touches s (0 when it starts inside); normal only for spheres
        static bool Sweep(Shape s, Vector3 o, Vector3 dir, float r, out float t, out Vector3 normal)
        {
            t = 0; normal = -dir;
            if (!s.box)
            {
                float R = s.r + r;
                Vector3 m = o - s.c;
                float c = m.sqrMagnitude - R * R;
                if (c <= 0) return true;
                float b = Vector3.Dot(m, dir), disc = b * b - c;
                if (b > 0 || disc < 0) return false;
                t = -b - Mathf.Sqrt(disc);
                normal = (o + dir * t - s.c).normalized;
                return true;
            }
            float tin = float.MinValue, tout = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                Vector3 ax = s.Axis(i);
                float p = Vector3.Dot(o - s.c, ax), d = Vector3.Dot(dir, ax), h = s.half[i] + r;
                if (Mathf.Abs(d) < 1e-8f) { if (Mathf.Abs(p) > h) return false; continue; }
                float t1 = (-h - p) / d, t2 = (h - p) / d;
                tin = Mathf.Max(tin, Mathf.Min(t1, t2));
                tout = Mathf.Min(tout, Mathf.Max(t1, t2));
                if (tin > tout || tout < 0) return false;
            }
            t = Mathf.Max(tin, 0);
            return true;
        }

        static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

        static long Key(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        static void Send(Collider c, string msg, object arg)
        {
            GameObject g = c.gameObject;
            if (g == null) return;
            g.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != g) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Collision MakeCollision(Collider other, Vector3 point)
        {
            Collision c = new Collision();
            c.collider = other;
            ContactPoint cp = new ContactPoint();
            cp.point = point;
            c.contacts = new[] { cp };
            return c;
        }

        // stand-in only: one physics step, called by the frame loop after FixedUpdate
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) { rb.accel = Vector3.zero; continue; }
                // Rotation never changes here, and there is no mass or drag. Velocity gains the
                // explosion pushes and gravity, then position moves by the new velocity. A Unity
                // rigidbody also integrates angular velocity and applies drag.
                Vector3 v = rb.velocity + rb.accel * dt;
                if (rb.useGravity) v += gravity * dt;
                rb.accel = Vector3.zero;
                rb.velocity = v;
                if (v != Vector3.zero) rb.transform.position += v * dt;
            }

            // every pair needs a Rigidbody on one side: bodies first, then static colliders
            List<Shape> shapes = ActiveShapes(AllLayers);
            List<Shape> sorted = shapes.FindAll(x => x.body != null);
            int bodies = sorted.Count;
            sorted.AddRange(shapes.FindAll(x => x.body == null));
            shapes = sorted;
            Dictionary<long, Pair> now = new Dictionary<long, Pair>();
            List<Action> events = new List<Action>();
            for (int i = 0; i < bodies; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    float reach = shapes[i].bound + shapes[j].bound + 0.01f;
                    if ((shapes[i].c - shapes[j].c).sqrMagnitude > reach * reach) continue;
                    Collider a = shapes[i].col, b = shapes[j].col;
                    if (a.gameObject == b.gameObject) continue;
                    Rigidbody ra = shapes[i].body, rb = shapes[j].body;
                    if (ra != null && ra == rb) continue;
                    // as Unity: a trigger pair needs a Rigidbody on one side, a contact pair a non-kinematic one
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
                    long key = Key(a, b);
                    if (ignored.Contains(key)) continue;
                    bool had = contacts.ContainsKey(key);
                    Vector3 n, point; float depth;
                    if (!Overlap(shapes[i], shapes[j], had ? 0.01f : 0f, out n, out depth, out point)) continue;
                    now[key] = new Pair { a = a, b = b, trigger = trigger };
                    if (trigger)
                    {
                        string msg = had ? "OnTriggerStay" : "OnTriggerEnter";
                        events.Add(() => { Send(a, msg, b); Send(b, msg, a); });
                        continue;
                    }
                    Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
                    // Only OnCollisionEnter is queued here. Unity also sends OnCollisionStay on
                    // each step while a pair touches and OnCollisionExit when it separates; this
                    // stub sends neither.
                    if (!had)
                    {
                        Collision ca = MakeCollision(b, point), cb = MakeCollision(a, point);
                        events.Add(() => { Send(a, "OnCollisionEnter", ca); Send(b, "OnCollisionEnter", cb); });
                    }
                    // push the moving body out and stop its motion into the other
                    if (depth > 0)
                    {
                        // The response here is positional only. Dynamic bodies are moved apart
                        // along n, each by half the depth when both move, and then velocity into
                        // the other is removed. Unlike Unity's solver, this ignores mass, bounce
                        // and friction; for example, a falling body landing on a static box stops
                        // dead instead of bouncing.
                        bool da = Dynamic(ra), db = Dynamic(rb);
                        float share = da && db ? 0.5f : 1f;
                        if (da) ra.transform.position -= n * depth * share;
                        if (db) rb.transform.position += n * depth * share;
                    }
                    if (Dynamic(ra) && Vector3.Dot(va, n) > 0) ra.velocity = va - n * Vector3.Dot(va, n);
                    if (Dynamic(rb) && Vector3.Dot(vb, n) < 0) rb.velocity = vb - n * Vector3.Dot(vb, n);
                }
            // a trigger pair that came apart (both still there) gets OnTriggerExit
            foreach (KeyValuePair<long, Pair> kv in contacts)
            {
                Pair p = kv.Value;
                if (now.ContainsKey(kv.Key) || !p.trigger || p.a == null || p.b == null) continue;
                if (!p.a.enabled || !p.b.enabled || !p.a.gameObject.activeInHierarchy || !p.b.gameObject.activeInHierarchy) continue;
                events.Add(() => { Send(p.a, "OnTriggerExit", p.b); Send(p.b, "OnTriggerExit", p.a); });
            }
            contacts = now;
            foreach (Action e in events) e();
        }
    }
}
