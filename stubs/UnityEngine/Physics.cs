// Stand-in for UnityEngine (the engine is not rebuilt): colliders that keep their values; there is no physics world, so no ray hits anything (a 2D collider answers OverlapPoint at its own position).
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class MeshCollider : Collider
    {
    }

    public class Collider2D : Behaviour
    {
        /// <summary>World units around the collider object's position that count as inside.</summary>
        const float Radius = 0.01f;

        /// <summary>
        /// A placeholder collider has no shape (its prefab's points are missing): a point within a small
        /// radius of the collider object's own world position is inside; a collider switched off or on an
        /// inactive object holds none.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            Vector3 p = transform.position;
            return isActiveAndEnabled && (point.x - p.x) * (point.x - p.x) + (point.y - p.y) * (point.y - p.y) <= Radius * Radius;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
    }
}
