// Stand-in of the Unity engine: the plainest physics the scripts run on (rigid bodies, sphere and axis-aligned box colliders, contacts and their messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;

        /// <summary>
        /// The velocity changes at once, even on a kinematic body; Unity applies forces during the
        /// next physics step and ignores them on kinematic bodies. Force and Acceleration are
        /// scaled by the fixed Time.deltaTime of 0.02.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += Change(force, mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // The torque is divided by mass alone and then turned into world space by the current
            // rotation; Unity divides torque by the body's inertia tensor instead.
            angularVelocity += transform.rotation * Change(torque, mode);
        }

        private Vector3 Change(Vector3 f, ForceMode mode)
        {
            if (mode == ForceMode.Force) return f / mass * Time.deltaTime;
            if (mode == ForceMode.Acceleration) return f * Time.deltaTime;
            if (mode == ForceMode.Impulse) return f / mass;
            return f;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger, enabled = true;

        internal Rigidbody Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
    }

    /// <summary>Axis-aligned in world space: the transform's rotation is not applied.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 Half
        {
            get { Vector3 h = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z)); }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public Transform transform;
        public Vector3 impulse;
        public ContactPoint[] contacts;
    }

    internal static class Physics
    {
        private static Dictionary<(Collider, Collider), Collision[]> touching = new Dictionary<(Collider, Collider), Collision[]>();
        private static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            Engine.Resetting += () => { touching.Clear(); triggers.Clear(); };
        }

        private static bool Moves(Rigidbody r) { return r != null && !r.isKinematic; }

        internal static void Step(float dt)
        {
            List<GameObject> live = Engine.objects.Where(g => g.Live).ToList();
            foreach (Rigidbody r in live.Select(g => g.GetComponent<Rigidbody>()).Where(Moves))
            {
                if (r.useGravity) r.velocity += new Vector3(0, -9.81f * dt, 0);
                r.velocity *= Math.Max(0, 1 - r.drag * dt);
                r.angularVelocity *= Math.Max(0, 1 - r.angularDrag * dt);
                r.transform.position += r.velocity * dt;
                float w = r.angularVelocity.magnitude;
                if (w > 0) r.transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, r.angularVelocity) * r.transform.rotation;
            }

            List<Collider> colliders = live.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            List<Action> messages = new List<Action>();
            var nowTouching = new Dictionary<(Collider, Collider), Collision[]>();
            var nowTriggers = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.Body, rb = b.Body;
                    // A pair is skipped when no side has a non-kinematic body, and this includes
                    // trigger pairs. Unity still sends trigger messages when one side is a
                    // kinematic body.
                    if ((object)ra == rb || !(Moves(ra) || Moves(rb)) || ra == null && !Moves(rb) || rb == null && !Moves(ra)) continue;
                    if (!Overlap(a, b, out Vector3 n, out float depth, out Vector3 point)) continue;
                    var key = (a, b);
                    if (a.isTrigger || b.isTrigger)
                    {
                        nowTriggers.Add(key);
                        // Triggers get only enter and exit messages here; Unity also sends
                        // OnTriggerStay on every step the two keep overlapping.
                        if (!triggers.Contains(key)) messages.Add(() => { Send(a, ra, "OnTriggerEnter", b); Send(b, rb, "OnTriggerEnter", a); });
                        continue;
                    }
                    Vector3 ja = Resolve(ra, rb, n, depth);
                    Collision[] pair = { Describe(b, rb, ja, point), Describe(a, ra, -ja, point) };
                    nowTouching[key] = pair;
                    string message = touching.ContainsKey(key) ? "OnCollisionStay" : "OnCollisionEnter";
                    messages.Add(() => { Send(a, ra, message, pair[0]); Send(b, rb, message, pair[1]); });
                }
            }
            foreach (var old in touching.Where(p => !nowTouching.ContainsKey(p.Key) && Present(p.Key)))
                messages.Add(() => { Send(old.Key.Item1, old.Key.Item1.Body, "OnCollisionExit", old.Value[0]); Send(old.Key.Item2, old.Key.Item2.Body, "OnCollisionExit", old.Value[1]); });
            foreach (var old in triggers.Where(p => !nowTriggers.Contains(p) && Present(p)))
                messages.Add(() => { Send(old.Item1, old.Item1.Body, "OnTriggerExit", old.Item2); Send(old.Item2, old.Item2.Body, "OnTriggerExit", old.Item1); });
            touching = nowTouching;
            triggers = nowTriggers;
            foreach (Action m in messages) m();
        }

        private static bool Present((Collider, Collider) p)
        {
            return p.Item1.gameObject.Live && p.Item2.gameObject.Live;
        }

        private static void Send(Collider c, Rigidbody body, string message, object arg)
        {
            GameObject target = body != null ? body.gameObject : c.gameObject;
            // An object that an earlier message of the step deactivated is told nothing more.
            if (target.Live) Engine.SendToObject(target, message, arg);
        }

        /// <summary>What one side is told about the other: the other collider, its body and the push this side got.</summary>
        private static Collision Describe(Collider other, Rigidbody otherBody, Vector3 impulse, Vector3 point)
        {
            return new Collision
            {
                collider = other, transform = (otherBody != null ? otherBody.gameObject : other.gameObject).transform, impulse = impulse,
                contacts = new[] { new ContactPoint { point = point } }
            };
        }

        /// <summary>Moves the bodies apart along n (from a to b) and removes their closing speed; returns a's impulse.</summary>
        private static Vector3 Resolve(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
        {
            float ia = Moves(ra) ? 1 / ra.mass : 0, ib = Moves(rb) ? 1 / rb.mass : 0;
            if (ia > 0) ra.transform.position -= n * (depth * ia / (ia + ib));
            if (ib > 0) rb.transform.position += n * (depth * ib / (ia + ib));
            Vector3 va = Moves(ra) ? ra.velocity : Vector3.zero, vb = Moves(rb) ? rb.velocity : Vector3.zero;
            float closing = Vector3.Dot(vb - va, n);
            if (closing >= 0) return Vector3.zero;
            float j = -closing / (ia + ib);
            if (ia > 0) ra.velocity -= n * (j * ia);
            if (ib > 0) rb.velocity += n * (j * ib);
            return n * -j;
        }

        private static bool Overlap(Collider a, Collider b, out Vector3 n, out float depth, out Vector3 point)
        {
            if (a is BoxCollider && b is SphereCollider)
            {
                bool hit = Overlap(b, a, out n, out depth, out point);
                n = -n;
                return hit;
            }
            n = Vector3.up; depth = 0; point = Vector3.zero;
            if (a is SphereCollider sa)
            {
                Vector3 ca = sa.transform.TransformPoint(sa.center);
                float r = sa.WorldRadius;
                if (b is SphereCollider sb)
                {
                    Vector3 d = sb.transform.TransformPoint(sb.center) - ca;
                    float dist = d.magnitude;
                    depth = r + sb.WorldRadius - dist;
                    if (depth <= 0) return false;
                    if (dist > 1e-6f) n = d / dist;
                    point = ca + n * r;
                    return true;
                }
                BoxCollider box = (BoxCollider)b;
                Vector3 c = box.transform.TransformPoint(box.center), h = box.Half;
                Vector3 q = new Vector3(Mathf.Clamp(ca.x, c.x - h.x, c.x + h.x), Mathf.Clamp(ca.y, c.y - h.y, c.y + h.y), Mathf.Clamp(ca.z, c.z - h.z, c.z + h.z));
                Vector3 diff = q - ca;
                float len = diff.magnitude;
                if (len > 1e-6f)
                {
                    depth = r - len;
                    n = diff / len;
                    point = q;
                    return depth > 0;
                }
                BoxPenetration(ca, Vector3.zero, c, h, out n, out depth);
                depth += r;
                point = ca;
                return true;
            }
            BoxCollider ba = (BoxCollider)a, bb = (BoxCollider)b;
            Vector3 pa = ba.transform.TransformPoint(ba.center), pb = bb.transform.TransformPoint(bb.center);
            if (!BoxPenetration(pa, ba.Half, pb, bb.Half, out n, out depth)) return false;
            point = (pa + pb) * 0.5f;
            return true;
        }

        /// <summary>Overlap of two boxes (a with half size ha, b): the axis of least penetration, pointing from a to b.</summary>
        private static bool BoxPenetration(Vector3 a, Vector3 ha, Vector3 b, Vector3 hb, out Vector3 n, out float depth)
        {
            n = Vector3.up;
            depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float d = i == 0 ? b.x - a.x : i == 1 ? b.y - a.y : b.z - a.z;
                float pen = (i == 0 ? ha.x + hb.x : i == 1 ? ha.y + hb.y : ha.z + hb.z) - Math.Abs(d);
                if (pen <= 0) return false;
                if (pen < depth)
                {
                    depth = pen;
                    float s = d < 0 ? -1 : 1;
                    n = i == 0 ? new Vector3(s, 0, 0) : i == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s);
                }
            }
            return true;
        }
    }
}
