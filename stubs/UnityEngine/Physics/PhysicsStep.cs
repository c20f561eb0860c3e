// Stand-in for the Unity engine: the fixed physics step (bodies, joints, the stop at solid boxes) and the contact messages it sends.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Physics
    {
        // Collider pairs that overlapped at the last step, in both orders; the value: a trigger pair.
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>(new PairComparer());
        // A stopped body keeps its contact while this near the box: its world box changes size as it
        // turns, and Unity too keeps a contact within a small offset.
        const float Skin = 0.1f;

        internal static void Reset() { touching.Clear(); }

        // Called by the engine loop after FixedUpdate, dt = 0.02 s.
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.SceneComponents<Rigidbody>()) rb.Integrate(dt);
            Contacts();
        }

        // passed: a's body went right through b in the step; stop: where a's box centre met b.
        struct Contact { public Collider a, b; public bool trigger, passed; public Vector3 point, normal, stop; }

        static void Contacts()
        {
            var cols = new List<Collider>();
            var boxes = new List<Bounds>();
            var bodies = new List<Rigidbody>();
            foreach (Collider c in Engine.SceneComponents<Collider>())
            {
                if (!c.m_enabled) continue;
                cols.Add(c);
                boxes.Add(c.bounds);
                bodies.Add(c.attachedRigidbody);
            }
            var now = new Dictionary<(Collider, Collider), bool>(new PairComparer());
            var enters = new List<Contact>();
            var stops = new List<Contact>();
            for (int i = 0; i < cols.Count; i++)
            {
                Rigidbody ri = bodies[i];
                if (ri == null) continue;
                for (int j = 0; j < cols.Count; j++)
                {
                    Rigidbody rj = bodies[j];
                    if (j == i || (rj != null && (j < i || rj == ri))) continue;
                    Collider a = cols[i], b = cols[j];
                    bool trigger = a.m_isTrigger || b.m_isTrigger;
                    // Unity sends collision messages only with a moving (non-kinematic) body on one side.
                    if (!trigger && ri.m_isKinematic && (rj == null || rj.m_isKinematic)) continue;
                    var key = (a, b);
                    bool wasTrigger;
                    bool was = touching.TryGetValue(key, out wasTrigger);
                    Bounds ba = boxes[i], bb = boxes[j];
                    bool overlap = ba.Intersects(bb);
                    // A moving body against a solid box without a body (obstacles, walls) is stopped.
                    bool blocked = !trigger && !ri.m_isKinematic && rj == null;
                    if (was)
                    {
                        Bounds near = bb;
                        near.Expand(Skin * 2f);
                        if (!overlap && !(blocked && ba.Intersects(near))) continue;
                        now[key] = now[(b, a)] = wasTrigger;
                        if (blocked) stops.Add(new Contact { a = a, b = b, normal = SeparatingNormal(ba, bb) });
                        continue;
                    }
                    // Where a's box met b's during the step's relative motion (also catches fast
                    // bodies that passed right through).
                    Vector3 rel = ri.lastMove - (rj != null ? rj.lastMove : Vector3.zero);
                    Bounds grown = bb;
                    grown.Expand(ba.size);
                    Vector3 start = ba.center - rel;
                    RaycastHit h = new RaycastHit();
                    bool swept = rel != Vector3.zero && !grown.Contains(start)
                        && RayBox(grown, start, rel.normalized, 0f, rel.magnitude, out h);
                    if (!overlap && !swept) continue;
                    now[key] = now[(b, a)] = trigger;
                    Contact e = new Contact { a = a, b = b, trigger = trigger };
                    if (swept) { e.point = Clamp(bb, h.point); e.normal = h.normal; }
                    else { e.point = (Max(ba.min, bb.min) + Min(ba.max, bb.max)) * 0.5f; e.normal = SeparatingNormal(ba, bb); }
                    enters.Add(e);
                    if (!blocked) continue;
                    e.passed = swept && !overlap;
                    if (swept) e.stop = start + rel.normalized * h.distance;
                    stops.Add(e);
                }
            }
            // Before the messages, as Unity resolves contacts before it reports them.
            foreach (Contact s in stops) Stop(s);

            var present = new HashSet<Collider>(cols);
            var exits = new List<(Collider, Collider)>();
            foreach (var kv in touching)
                if (kv.Value && !now.ContainsKey(kv.Key) && present.Contains(kv.Key.Item1) && present.Contains(kv.Key.Item2))
                    exits.Add(kv.Key);
            touching = now;

            foreach (Contact e in enters)
            {
                if (e.a == null || e.b == null) continue;
                if (e.trigger)
                {
                    Send(e.a, "OnTriggerEnter", e.b);
                    if (e.a != null && e.b != null) Send(e.b, "OnTriggerEnter", e.a);
                }
                else if (Solid(e.a, e.b))
                {
                    Send(e.a, "OnCollisionEnter", new Collision(e.b, new[] { new ContactPoint(e.point, e.normal) }));
                    // A handler that made either collider a trigger (or disabled it) ends the
                    // collision: the other side hears nothing of it.
                    if (Solid(e.a, e.b))
                        Send(e.b, "OnCollisionEnter", new Collision(e.a, new[] { new ContactPoint(e.point, -e.normal) }));
                }
            }
            foreach (var (a, b) in exits)
                if (a != null && b != null) Send(a, "OnTriggerExit", b);
        }

        // Puts a's body back outside b along the contact normal (a body that went right through goes
        // back along its path to where it met b) and takes away the velocity into b; the motion along
        // the surface stays. Boxes are taken afresh: an earlier contact may have moved the body.
        static void Stop(Contact c)
        {
            Rigidbody rb = c.a.attachedRigidbody;
            Bounds ba = c.a.bounds, bb = c.b.bounds;
            Vector3 n = c.normal;
            // How far a's box reaches into b past b's face on the normal's side.
            float depth = Vector3.Dot(n, bb.center - ba.center) + Vector3.Dot(Vector3.Scale(n, n), ba.extents + bb.extents);
            if (!c.passed && depth < 0f) return; // within the skin, not touching
            Vector3 move = c.passed ? c.stop - ba.center : n * depth;
            if (move != Vector3.zero) rb.transform.position = rb.transform.position + move;
            float into = Vector3.Dot(rb.m_velocity, n);
            if (into < 0f) rb.m_velocity -= n * into;
        }

        // Both colliders still there, enabled and not triggers.
        static bool Solid(Collider a, Collider b)
        {
            return a != null && b != null && a.m_enabled && b.m_enabled && !a.m_isTrigger && !b.m_isTrigger;
        }

        // To the collider's object, and to its rigidbody's object when that is another one.
        static void Send(Collider to, string message, object arg)
        {
            GameObject go = to.gameObject;
            Rigidbody rb = to.attachedRigidbody;
            Engine.SendMessage(go, message, arg);
            if (rb != null && rb.gameObject != go) Engine.SendMessage(rb.gameObject, message, arg);
        }

        // Normal pointing from box b toward box a: the way that pushes a out of b the shortest distance.
        static Vector3 SeparatingNormal(Bounds a, Bounds b)
        {
            Vector3 up = b.max - a.min, down = a.max - b.min;
            float dx = Math.Min(up.x, down.x), dy = Math.Min(up.y, down.y), dz = Math.Min(up.z, down.z);
            if (dx <= dy && dx <= dz) return new Vector3(up.x < down.x ? 1f : -1f, 0f, 0f);
            if (dy <= dz) return new Vector3(0f, up.y < down.y ? 1f : -1f, 0f);
            return new Vector3(0f, 0f, up.z < down.z ? 1f : -1f);
        }

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y)
            {
                return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            }

            public int GetHashCode((Collider, Collider) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
            }
        }
    }
}
