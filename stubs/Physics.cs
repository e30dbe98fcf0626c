// Stand-in for Unity: physics with axis-aligned boxes only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Imitates Unity physics with axis-aligned boxes: colliders, a character controller that moves
    /// one axis at a time, and ray and sphere casts against those boxes.
    /// </summary>
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    public enum ForceMode { Impulse }

    public struct RaycastHit {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public class ControllerColliderHit {
        public Collider collider;
        public Vector3 point;
        public GameObject gameObject => collider.gameObject;
    }

    // A box of the given size, centred on the transform's position.
    public class Collider : Behaviour {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
        /// <summary>
        /// The box ignores the transform's rotation and scale, unlike Unity, whose collider bounds
        /// are in world space and follow both.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, size);
    }

    // A box standing on the transform's position: height tall and twice the radius wide.
    public class CharacterController : Collider {
        public float height = 2;
        public float radius = 0.5f;

        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        public override Bounds bounds {
            get {
                Vector3 p = transform.position;
                return new Bounds { min = new Vector3(p.x - radius, p.y, p.z - radius), max = new Vector3(p.x + radius, p.y + height, p.z + radius) };
            }
        }

        // Moves up or down, then across; on each axis the box stops at the face of the first solid
        // collider in its way.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled) return CollisionFlags.None;
            var flags = CollisionFlags.None;
            var hits = new List<ControllerColliderHit>();
            Vector3 start = transform.position;
            Collider[] colliders = Host.Colliders().ToArray();
            foreach (int a in new[] { 1, 0, 2 }) {
                float d = motion[a];
                if (d == 0) continue;
                Vector3 p = transform.position;
                Bounds box = bounds;
                float edge = d > 0 ? box.max[a] : box.min[a], to = p[a] + d, reach = Math.Abs(d), hitFace = 0;
                Collider blocker = null;
                foreach (Collider c in colliders) {
                    Bounds other = c.bounds;
                    if (c == this || c.isTrigger || !box.Overlaps(other, a)) continue;
                    float face = d > 0 ? other.min[a] : other.max[a], gap = (face - edge) * Math.Sign(d);
                    if (gap > -Physics.Eps && gap < reach) {
                        reach = gap;
                        to = face - (edge - p[a]);
                        hitFace = face;
                        blocker = c;
                    }
                }
                p[a] = to;
                transform.position = p;
                if (blocker) {
                    flags |= a != 1 ? CollisionFlags.Sides : d < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                    Bounds moved = bounds;
                    Vector3 point = (moved.min + moved.max) / 2;
                    point[a] = hitFace;
                    hits.Add(new ControllerColliderHit { collider = blocker, point = point });
                }
            }
            // The hits come during the move, while velocity is still the last move's.
            foreach (var hit in hits) Host.Send(gameObject, "OnControllerColliderHit", hit);
            isGrounded = (flags & CollisionFlags.Below) != 0;
            velocity = (transform.position - start) / Time.deltaTime;
            return flags;
        }
    }

    public class Rigidbody : Component {
        public bool isKinematic;
        public Vector3 velocity;

        // An impulse on a body of mass 1.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            // Position and mode are ignored here, so a push away from the centre gives no spin,
            // unlike Unity, which also adds torque from the offset to the centre of mass.
            velocity += force;
        }
    }

    public static class Physics {
        internal const float Eps = 1e-4f;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = -1) =>
            SphereCast(origin, 0, direction, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);

        // The nearest collider that the ray enters within the distance, each box grown by the radius.
        // A box that holds the origin is passed over; a ray from its face inwards hits at 0.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            Vector3 dir = direction.normalized;
            foreach (Collider c in Host.Colliders()) {
                if ((layerMask & 1 << c.gameObject.layer) == 0 || c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                Bounds b = c.bounds;
                float near = float.MinValue, far = float.MaxValue;
                int axis = -1;
                for (int i = 0; i < 3; i++) {
                    float lo = b.min[i] - radius, hi = b.max[i] + radius;
                    if (dir[i] == 0) {
                        if (origin[i] <= lo || origin[i] >= hi) far = -1;
                        continue;
                    }
                    float t1 = (lo - origin[i]) / dir[i], t2 = (hi - origin[i]) / dir[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near) {
                        near = t1;
                        axis = i;
                    }
                    far = Math.Min(far, t2);
                }
                if (axis < 0 || near < 0 || near > far || near > maxDistance || near >= hit.distance) continue;
                Vector3 normal = Vector3.zero;
                normal[axis] = -Math.Sign(dir[axis]);
                hit = new RaycastHit { point = origin + dir * near, normal = normal, distance = near, collider = c };
            }
            return hit.collider;
        }
    }
}
