// Stand-in for the Unity engine's physics: rays against the enabled box colliders of active objects,
// and 2D bodies that Engine moves by their velocity in the fixed step.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Boxes ignore rotation, and a ray starting inside one hits it at distance 0, unlike Unity,
    /// which rotates boxes and skips colliders containing the origin.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest box (its size times the lossy scale, around its position) on the ray.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 d = direction / direction.magnitude;
            float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
            foreach (BoxCollider box in Engine.Active<BoxCollider>().Where(b => b.enabled))
            {
                Vector3 c = box.transform.position, half = Vector3.Scale(box.size, box.transform.lossyScale) / 2;
                float[] center = { c.x, c.y, c.z }, extent = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
                float near = 0, far = maxDistance;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float low = center[axis] - extent[axis] - o[axis], high = center[axis] + extent[axis] - o[axis];
                    if (dir[axis] == 0)
                    {
                        if (low > 0 || high < 0) near = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = low / dir[axis], t2 = high / dir[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && (hitInfo.collider is null || near < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = box, distance = near };
            }
            return !(hitInfo.collider is null);
        }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Unity also applies gravity by default; here only this velocity moves the body.
        /// </summary>
        public Vector2 velocity { get; set; }
    }
}
