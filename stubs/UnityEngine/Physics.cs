// Stand-in for the engine's physics (Physics, RaycastHit, Collider and its kinds, Rigidbody, Collision, PhysicMaterial): plain data, ray queries against the colliders' shapes by plain geometry, overlap by position, collisions only as the host reports them, so the plug-in's code runs. Not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousSpeculative = 3,
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126,
    }

    public enum PhysicMaterialCombine
    {
        Average = 0,
    }

    public static partial class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Rays test the enabled colliders of active objects on the mask's layers by their shapes
        // (box, sphere, capsule; a mesh by its bounds) and report the nearest hit. A ray that starts
        // inside a shape does not hit it; triggers are hit unless the query ignores them.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool found = false;
            foreach (GameObject go in StandInLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                {
                    // UseGlobal always lets triggers be hit here. Unity decides that case by
                    // Physics.queriesHitTriggers, which is true by default.
                    if (!(c is Collider col) || !col.enabled || (col.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)) continue;
                    if (col.RayHit(origin, dir, out float distance, out Vector3 normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                    {
                        hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = col };
                        found = true;
                    }
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(start, end - start, out RaycastHit hit, (end - start).magnitude, layerMask, queryTriggerInteraction);
        }

        // Enabled colliders on active objects in the layer mask whose transform position lies within radius of the segment.
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var found = new List<Collider>();
            Vector3 seg = point1 - point0;
            float len2 = seg.sqrMagnitude;
            foreach (GameObject go in StandInLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                Vector3 p = go.transform.position;
                float t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - point0, seg) / len2) : 0f;
                // Unity tests overlap against each collider's actual shape. Here only the object's
                // transform position counts: a large collider whose pivot lies outside the capsule
                // is missed, and every collider on an object whose pivot is inside is returned.
                if ((p - (point0 + seg * t)).sqrMagnitude > radius * radius) continue;
                foreach (Component c in go.components)
                {
                    if (c is Collider col && col.enabled && !(col.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)) found.Add(col);
                }
            }
            return found.ToArray();
        }
    }

    public static partial class Physics
    {
        // What the engine's collision does for the stand-in's reported impacts: OnCollisionEnter(Collision)
        // on each behaviour of the object that has one (private too).
        internal static void SendCollisionEnter(GameObject target, Collision collision)
        {
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            {
                if (!mb)
                {
                    continue;
                }
                for (System.Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    // Only an OnCollisionEnter that takes a Collision is found. Unity also calls a
                    // parameterless OnCollisionEnter, which this stub never invokes.
                    System.Reflection.MethodInfo m = t.GetMethod("OnCollisionEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, new[] { typeof(Collision) }, null);
                    if (m != null)
                    {
                        try
                        {
                            m.Invoke(mb, new object[] { collision });
                        }
                        catch (System.Reflection.TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                        break;
                    }
                }
            }
        }
    }

    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public partial class PhysicMaterial : Object
    {
        public float dynamicFriction;
        public float staticFriction;
        public float bounciness;
        public PhysicMaterialCombine frictionCombine;
        public PhysicMaterialCombine bounceCombine;

        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        // The distance along the (unit) ray to where it enters the shape, and the surface normal there.
        internal virtual bool RayHit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        // A box in the collider's local space: the ray is taken there (the parameter stays the world distance).
        internal bool RayHitLocalBox(Vector3 origin, Vector3 dir, Bounds box, out float distance, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(origin);
            Vector3 d = transform.InverseTransformPoint(origin + dir) - o;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float lo = Axis(box.min, i), hi = Axis(box.max, i), oi = Axis(o, i), di = Axis(d, i);
                if (Mathf.Abs(di) < 1e-8f)
                {
                    if (oi < lo || oi > hi) { distance = 0f; normal = Vector3.zero; return false; }
                    continue;
                }
                float t0 = (lo - oi) / di, t1 = (hi - oi) / di;
                if (t0 > t1) { float swap = t0; t0 = t1; t1 = swap; }
                if (t0 > enter) { enter = t0; axis = i; }
                exit = Mathf.Min(exit, t1);
            }
            distance = enter;
            normal = Vector3.zero;
            if (axis < 0 || enter < 0f || enter > exit) return false;
            normal = transform.TransformDirection(Unit(axis) * (Axis(d, axis) > 0f ? -1f : 1f)).normalized;
            return true;
        }

        internal static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        internal static Vector3 Unit(int i) => i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward;

        // A sphere in world space.
        internal static bool RayHitSphere(Vector3 origin, Vector3 dir, Vector3 center, float radius, out float distance, out Vector3 normal)
        {
            Vector3 m = origin - center;
            float b = Vector3.Dot(m, dir), c = m.sqrMagnitude - radius * radius;
            float disc = b * b - c;
            distance = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
            normal = Vector3.zero;
            if (c <= 0f || disc < 0f || distance < 0f) return false;
            normal = (origin + dir * distance - center).normalized;
            return true;
        }

        // The largest scale of the transform, which widens a round shape's radius as the engine does.
        internal float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool RayHit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            return RayHitLocalBox(origin, dir, new Bounds(center, size), out distance, out normal);
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool RayHit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            return RayHitSphere(origin, dir, transform.TransformPoint(center), radius * MaxScale(), out distance, out normal);
        }
    }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        // The capsule's segment (along its axis, between the centres of its end spheres) swept by the radius.
        internal override bool RayHit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Vector3 axisLocal = Unit(direction);
            Vector3 a = transform.TransformPoint(center - axisLocal * (height * 0.5f));
            Vector3 b = transform.TransformPoint(center + axisLocal * (height * 0.5f));
            // The radius is widened by the largest of all three scale components. Unity scales a
            // capsule's radius by the larger of the two components across its axis, so a capsule
            // stretched along its axis is fatter here than in Unity.
            float r = radius * MaxScale();
            Vector3 axis = (b - a).normalized;
            float half = Mathf.Max((b - a).magnitude * 0.5f - r, 0f);
            Vector3 mid = (a + b) * 0.5f;
            a = mid - axis * half;
            b = mid + axis * half;
            bool hit = false;
            distance = 0f;
            normal = Vector3.zero;
            // The side: the ray against the infinite cylinder, kept where it meets it between the ends.
            Vector3 m = origin - a, dPerp = dir - axis * Vector3.Dot(dir, axis), mPerp = m - axis * Vector3.Dot(m, axis);
            float qa = dPerp.sqrMagnitude, qb = Vector3.Dot(mPerp, dPerp), qc = mPerp.sqrMagnitude - r * r;
            if (qa > 1e-10f && qb * qb - qa * qc >= 0f)
            {
                float t = (-qb - Mathf.Sqrt(qb * qb - qa * qc)) / qa;
                float along = Vector3.Dot(m + dir * t, axis);
                if (qc > 0f && t >= 0f && along >= 0f && along <= half * 2f)
                {
                    distance = t;
                    normal = (m + dir * t - axis * along).normalized;
                    hit = true;
                }
            }
            // The end caps.
            foreach (Vector3 end in new[] { a, b })
            {
                if (RayHitSphere(origin, dir, end, r, out float t, out Vector3 n) && (!hit || t < distance))
                {
                    // Not from inside the capsule's side.
                    Vector3 p = origin - a;
                    float along = Mathf.Clamp(Vector3.Dot(p, axis), 0f, half * 2f);
                    if ((p - axis * along).sqrMagnitude <= r * r) continue;
                    distance = t;
                    normal = n;
                    hit = true;
                }
            }
            return hit;
        }
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        // The mesh stands in by its bounds.
        internal override bool RayHit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return sharedMesh != null && RayHitLocalBox(origin, dir, sharedMesh.bounds, out distance, out normal);
        }
    }

    public partial class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;

        // The body's rotation is the transform's (there is no separate physics pose).
        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }
    }

    public partial class Collision
    {
        /// <summary>
        /// Only the other GameObject is carried. Unity's Collision also gives the collider,
        /// rigidbody, contact points and relative velocity, none of which exist in this stub.
        /// </summary>
        public GameObject gameObject;
    }
}
