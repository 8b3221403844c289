// Stand-in for the Unity engine (not Unity's code): colliders as boxes scaled by their transform,
// ray and capsule queries, and trigger entries. Rigidbodies are moved only by the scripts: forces
// are recorded in velocity, and no motion is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual Vector3 Size => Vector3.one;

        internal bool IsLive => enabled && !destroyed && gameObject.IsLive;

        /// <summary>
        /// A point in the box's own axes, scaled to world size, from the box's centre.
        /// </summary>
        internal Vector3 ToBox(Vector3 worldPoint) => Quaternion.Inverse(transform.rotation) * (worldPoint - transform.position);

        internal Vector3 HalfSize
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, Size) * 0.5f;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }

        /// <summary>
        /// The distance from a point in the box's own axes to a box of the given half size.
        /// </summary>
        internal static float Outside(Vector3 p, Vector3 h)
        {
            float x = Math.Max(0f, Math.Abs(p.x) - h.x);
            float y = Math.Max(0f, Math.Abs(p.y) - h.y);
            float z = Math.Max(0f, Math.Abs(p.z) - h.z);
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Size => size;
    }

    /// <summary>
    /// A MeshCollider is treated as a unit box scaled by its transform, whereas Unity's
    /// MeshCollider takes the mesh's shape.
    /// </summary>
    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        /// <summary>
        /// The body moves at once here, whereas Unity moves it during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        /// <summary>
        /// Mass is ignored here, and VelocityChange is scaled by fixedDeltaTime as Force is,
        /// whereas Unity divides Force and Impulse by the mass and adds VelocityChange unscaled.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Forces on a kinematic body are ignored, as in Unity.
            if (!isKinematic)
            {
                velocity += mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
            }
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
            {
                Vector3 o = c.ToBox(origin);
                Vector3 d = Quaternion.Inverse(c.transform.rotation) * dir;
                Vector3 h = c.HalfSize;
                // A ray that starts inside a box hits it at distance 0 here, whereas Unity's
                // Raycast does not detect colliders that contain its origin.
                float near = 0f;
                float far = maxDistance;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                    float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                    float ha = axis == 0 ? h.x : axis == 1 ? h.y : h.z;
                    if (Math.Abs(da) < 1e-8f)
                    {
                        if (Math.Abs(oa) > ha)
                        {
                            far = -1f;
                        }
                        continue;
                    }
                    float t1 = (-ha - oa) / da;
                    float t2 = (ha - oa) / da;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && (hitInfo.collider == null || near < hitInfo.distance))
                {
                    hitInfo.collider = c;
                    hitInfo.distance = near;
                    hitInfo.point = origin + dir * near;
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                Vector3 o = c.ToBox(point0);
                Vector3 d = c.ToBox(point1) - o;
                Vector3 h = c.HalfSize;
                // The distance to a box along a segment is convex, so a ternary search finds its least.
                float lo = 0f;
                float hi = 1f;
                for (int i = 0; i < 40; i++)
                {
                    float a = lo + (hi - lo) / 3f;
                    float b = hi - (hi - lo) / 3f;
                    if (Collider.Outside(o + d * a, h) < Collider.Outside(o + d * b, h))
                    {
                        hi = b;
                    }
                    else
                    {
                        lo = a;
                    }
                }
                if (Collider.Outside(o + d * lo, h) <= radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        private static List<Collider> Colliders(int layerMask)
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject go in Player.All)
            {
                if ((layerMask & (1 << go.layer)) != 0)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Collider collider && collider.IsLive)
                        {
                            colliders.Add(collider);
                        }
                    }
                }
            }
            return colliders;
        }

        /// <summary>
        /// Sends OnTriggerEnter(other) to a trigger's scripts when a collider with a Rigidbody on
        /// its object or a parent starts to overlap it.
        /// </summary>
        internal static void SendTriggers()
        {
            // Only the trigger's object gets OnTriggerEnter, only when the other collider has the
            // Rigidbody, and no OnTriggerStay or OnTriggerExit is sent, whereas Unity messages
            // both objects, accepts a Rigidbody on either side and sends those messages too.
            List<Collider> all = Colliders(~0);
            List<Collider> bodies = all.FindAll(c => c.GetComponentInParent<Rigidbody>() != null);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in all.FindAll(c => c.isTrigger))
            {
                foreach (Collider other in bodies)
                {
                    if (other != trigger && Overlap(trigger, other))
                    {
                        now.Add((trigger, other));
                        if (!touching.Contains((trigger, other)) && trigger.IsLive && other.IsLive)
                        {
                            Player.Send(trigger.gameObject, "OnTriggerEnter", other);
                        }
                    }
                }
            }
            touching = now;
        }

        internal static void Reset()
        {
            touching.Clear();
        }

        /// <summary>
        /// Separating axis test of two boxes.
        /// </summary>
        private static bool Overlap(Collider a, Collider b)
        {
            Vector3 between = b.transform.position - a.transform.position;
            if (between.magnitude > a.HalfSize.magnitude + b.HalfSize.magnitude)
            {
                return false;
            }
            Vector3[] axesA = Axes(a);
            Vector3[] axesB = Axes(b);
            List<Vector3> tests = new List<Vector3>(axesA);
            tests.AddRange(axesB);
            foreach (Vector3 u in axesA)
            {
                foreach (Vector3 v in axesB)
                {
                    tests.Add(Vector3.Cross(u, v));
                }
            }
            foreach (Vector3 n in tests)
            {
                if (n.magnitude > 1e-5f && Math.Abs(Vector3.Dot(between, n)) > Reach(axesA, n) + Reach(axesB, n))
                {
                    return false;
                }
            }
            return true;
        }

        private static Vector3[] Axes(Collider c)
        {
            Quaternion r = c.transform.rotation;
            Vector3 h = c.HalfSize;
            return new Vector3[] { r * new Vector3(h.x, 0f, 0f), r * new Vector3(0f, h.y, 0f), r * new Vector3(0f, 0f, h.z) };
        }

        private static float Reach(Vector3[] axes, Vector3 n) => Math.Abs(Vector3.Dot(axes[0], n)) + Math.Abs(Vector3.Dot(axes[1], n)) + Math.Abs(Vector3.Dot(axes[2], n));
    }
}
