// Stand-in for the engine's physics (Physics, RaycastHit, Collider and its kinds, Rigidbody, Collision, PhysicMaterial): plain data, queries that hit nothing except overlap by position, collisions only as the host reports them, so the plug-in's code runs. Not the engine's code.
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

        // There is no collision world: rays and lines hit nothing.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return false;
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
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh;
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
        public GameObject gameObject;
    }
}
