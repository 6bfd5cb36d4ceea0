// Stand-in for UnityEngine's 3D physics (Physics, colliders, Rigidbody, Collision, RaycastHit): there is no solver;
// queries answer "nothing hit", bodies hold the values the game writes, and tests build Collision values to deliver.
using System;
using System.Collections.Generic;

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
        public override Bounds bounds => new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale));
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
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    // No physics world: every query answers "nothing hit".
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        static readonly List<(Collider, Collider)> _ignored = new List<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            _ignored.RemoveAll(p => p == (a, b) || p == (b, a));
            if (ignore) _ignored.Add((a, b));
        }
        internal static void ClearIgnored() => _ignored.Clear();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { hitInfo = default; return false; }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { hitInfo = default; return false; }
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => new RaycastHit[0];
    }
}
