// Stand-in for Unity's physics: bodies take forces as velocity changes (no gravity, no integration,
// no collision response); colliders are boxes for rays, overlaps and trigger contacts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        /// <summary>A force over one fixed step: velocity changes by force * 0.02 / mass.</summary>
        public void AddForce(Vector3 force)
        {
            if (!isKinematic) velocity += force * Time.fixedDeltaTime / mass;
        }

        public void AddTorque(Vector3 torque)
        {
            // Divides by mass, whereas Unity turns torque into angular velocity through the body's
            // inertia tensor.
            if (!isKinematic) angularVelocity += torque * Time.fixedDeltaTime / mass;
        }

        public void AddRelativeTorque(Vector3 torque) => AddTorque(transform.rotation * torque);
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body) return body;
                }
                return null;
            }
        }

        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalSize { get; }

        /// <summary>The world box around the collider's local box.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    Vector3 world = transform.TransformPoint(LocalCenter + Vector3.Scale(corner, LocalSize));
                    min = Vector3.Min(min, world);
                    max = Vector3.Max(max, world);
                }
                return new Bounds(min, max);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 2, System.Math.Max(height, radius * 2), radius * 2);
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int layerMask) =>
            Engine.SceneObjects().Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        /// <summary>True when the ray meets a collider within maxDistance; colliders holding the origin are not hit.
        /// By default the Ignore Raycast layer (2) is left out.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = ~(1 << 2))
        {
            Vector3 d = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                if (b.Contains(origin)) continue;
                float near = 0, far = maxDistance;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    if (System.Math.Abs(d[axis]) < 1e-6f)
                    {
                        if (origin[axis] < b.min[axis] || origin[axis] > b.max[axis]) far = -1;
                        continue;
                    }
                    float t1 = (b.min[axis] - origin[axis]) / d[axis], t2 = (b.max[axis] - origin[axis]) / d[axis];
                    near = System.Math.Max(near, System.Math.Min(t1, t2));
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                }
                if (near <= far) return true;
            }
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) =>
            Colliders(layerMask).Where(c => Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius).ToArray();

        /// <summary>Sends OnTriggerEnter to both objects when a trigger starts to overlap another collider.</summary>
        internal static void DetectTriggers()
        {
            List<Collider> all = Colliders(~0).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in all.Where(c => c.isTrigger))
            {
                foreach (Collider other in all)
                {
                    // A collider switched off by an earlier contact's handler meets nothing more.
                    if (!trigger.enabled) break;
                    if (!other.enabled || other == trigger || (other.isTrigger && now.Contains((other, trigger)))) continue;
                    Rigidbody body = trigger.attachedRigidbody;
                    // Neither collider needs a Rigidbody here, whereas Unity sends trigger
                    // messages only when at least one of the two has a Rigidbody.
                    if (body != null && body == other.attachedRigidbody) continue;
                    if (!trigger.bounds.Intersects(other.bounds)) continue;
                    now.Add((trigger, other));
                    if (touching.Contains((trigger, other))) continue;
                    Tell(trigger, other);
                    Tell(other, trigger);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Tell(Collider receiver, Collider other)
        {
            if (!receiver || !other) return;
            // As in Unity, disabled behaviours hear of contacts too.
            foreach (MonoBehaviour b in receiver.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken) Engine.Send(b, "OnTriggerEnter", other);
            }
        }
    }
}
