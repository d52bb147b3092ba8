// Stand-in of the Unity engine's colliders, ray casts, cameras and character controller: a plain
// replacement, not the engine's code. There are no rigid bodies; a ray is tested against boxes.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public struct LayerMask
    {
        private int mask;

        public static implicit operator int(LayerMask layerMask) => layerMask.mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { mask = mask };

        public static int NameToLayer(string layerName) => Engine.Layers.IndexOf(layerName);

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
        }
    }

    public class Collider : Behaviour
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Behaviour
    {
    }

    /// <summary>
    /// A rectangle lying in its object's XY plane.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);
    }

    public static class Physics
    {
        internal static bool InMask(Behaviour collider, int layerMask) => collider.isActiveAndEnabled && (layerMask & 1 << collider.gameObject.layer) != 0;

        // The ray in the object's own unscaled frame; a distance along it is the same as in the world.
        internal static (Vector3 origin, Vector3 direction) Local(Transform transform, Ray ray)
        {
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 unscale = Vector3.Inverse(transform.lossyScale);
            return (Vector3.Scale(inverse * (ray.origin - transform.position), unscale), Vector3.Scale(inverse * ray.direction, unscale));
        }

        /// <summary>
        /// The nearest enabled box collider in a masked layer that the ray meets within maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            hitInfo.distance = maxDistance;
            // Only BoxColliders are tested, and a ray that starts inside a box hits it at distance
            // 0. Unity's Raycast tests every collider type and does not report colliders the ray
            // starts inside.
            foreach (BoxCollider box in Engine.All().OfType<BoxCollider>().Where(b => InMask(b, layerMask)))
            {
                (Vector3 origin, Vector3 direction) = Local(box.transform, ray);
                float near = 0, far = hitInfo.distance;
                for (int i = 0; i < 3; i++)
                {
                    float o = origin[i] - box.center[i], d = direction[i], half = box.size[i] / 2;
                    if (Math.Abs(d) < 1e-9f)
                    {
                        far = Math.Abs(o) > half ? -1 : far;
                        continue;
                    }
                    float t1 = (-half - o) / d, t2 = (half - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && (hitInfo.collider == null || near < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = box, distance = near, point = ray.origin + ray.direction * near };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The first box collider 2D in a masked layer along a 3D ray.
        /// </summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
        {
            RaycastHit2D hit = default;
            float best = distance;
            foreach (BoxCollider2D box in Engine.All().OfType<BoxCollider2D>().Where(b => Physics.InMask(b, layerMask)))
            {
                (Vector3 origin, Vector3 direction) = Physics.Local(box.transform, ray);
                float t = -origin.z / direction.z;
                Vector3 p = origin + direction * t;
                if (t >= 0 && t <= best && Math.Abs(p.x - box.offset.x) <= box.size.x / 2 && Math.Abs(p.y - box.offset.y) <= box.size.y / 2)
                {
                    best = t;
                    hit.collider = box;
                }
            }
            return hit;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        private float TanY => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        private float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 local = new Vector3((pos.x / Screen.width * 2 - 1) * TanY * Aspect, (pos.y / Screen.height * 2 - 1) * TanY, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((p.x / (p.z * TanY * Aspect) + 1) / 2 * Screen.width, (p.y / (p.z * TanY) + 1) / 2 * Screen.height, p.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 here, whereas Unity reports the current window
        /// or display size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>
    /// Moves its object, which stands height / 2 above its feet, and stops it on a box collider below.
    /// </summary>
    public class CharacterController : Collider
    {
        public float height = 2;

        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            Vector3 moved = transform.position + new Vector3(motion.x, 0, motion.z);
            RaycastHit floor = default;
            // Only this downward ray is cast, so horizontal motion passes through walls. Unity's
            // Move sweeps the capsule and slides along any collider in the way.
            isGrounded = motion.y <= 0 && Physics.Raycast(new Ray(moved, Vector3.down), out floor, height / 2 - motion.y + 0.01f, ~0);
            transform.position = isGrounded ? new Vector3(moved.x, floor.point.y + height / 2, moved.z) : moved + Vector3.up * motion.y;
        }
    }
}
