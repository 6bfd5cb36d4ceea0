// Stand-in for UnityEngine's 3D physics (Physics, colliders, Rigidbody, Collision, RaycastHit): there is no solver;
// queries test the active, enabled colliders' world bounds (rotation ignored), bodies hold the values the game writes,
// and tests build Collision values to deliver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    public class Rigidbody : Component
    {
        bool _sleeping;
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public void Sleep() => _sleeping = true;
        public void WakeUp() => _sleeping = false;
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    // What the engine hands to OnCollisionEnter/Stay/Exit; a test builds one and calls the method, as the engine would.
    public class Collision
    {
        public Collision() { }
        public Collision(Collider collider, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.contacts = contacts;
        }
        public Collider collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    // No physics world: queries sweep a ray, a sphere or a box against the colliders' axis-aligned world bounds.
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        static readonly List<(Collider, Collider)> _ignored = new List<(Collider, Collider)>();

        // Pairs only matter to the solver, which the stand-in lacks: queries ignore them, as Unity's do.
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            _ignored.RemoveAll(p => p == (a, b) || p == (b, a));
            if (ignore) _ignored.Add((a, b));
        }
        internal static void ClearIgnored() => _ignored.Clear();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => First(Cast(ray.origin, ray.direction, Vector3.zero, maxDistance, layerMask, false), out hitInfo);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => First(Cast(origin, direction, Vector3.one * radius, maxDistance, layerMask, false), out hitInfo);
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(center, direction, halfExtents, maxDistance, layerMask, true).ToArray();

        static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits.OrderBy(h => h.distance).First() : default;
            return hits.Count > 0;
        }

        // Slab test of the ray against each collider's bounds grown by the swept shape's half extents. Like Unity, a cast
        // does not report a collider it starts inside, except the *All box cast (distance 0, point zero, normal -direction).
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 grow, float maxDistance, int layerMask, bool keepStartInside)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (Collider c in Engine.FindObjects(typeof(Collider)))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                Vector3 min = b.min - grow, max = b.max + grow;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (MathF.Abs(dir[i]) < 1e-7f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) far = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near) { near = t1; axis = i; }
                    far = MathF.Min(far, t2);
                }
                if (near > far || far < 0f || near > maxDistance) continue;
                if (near < 0f)
                {
                    if (keepStartInside) hits.Add(new RaycastHit { collider = c, normal = -dir });
                    continue;
                }
                var normal = Vector3.zero;
                normal[axis] = dir[axis] > 0f ? -1f : 1f;
                var point = origin + dir * near;
                point[axis] -= normal[axis] * grow[axis];
                hits.Add(new RaycastHit { point = point, normal = normal, distance = near, collider = c });
            }
            return hits;
        }
    }
}
