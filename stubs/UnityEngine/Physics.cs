// Stand-in for UnityEngine's physics (colliders, Physics.OverlapSphere and Raycast, layers): not Unity.
// A collider is a box of half-size Half grown by Radius, at its object's position, axis-aligned.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        Ignore
    }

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
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector3 Half => Vector3.zero;
        internal virtual float Radius => 0;

        // distance between the surfaces, below 0 when they overlap
        internal float Gap(Vector3 center, Vector3 half, float radius)
        {
            var d = center - transform.position;
            var h = half + Half;
            var outside = new Vector3(MathF.Max(0, MathF.Abs(d.x) - h.x), MathF.Max(0, MathF.Abs(d.y) - h.y), MathF.Max(0, MathF.Abs(d.z) - h.z));
            return outside.magnitude - radius - Radius;
        }

        // distance along the ray to the surface, or infinity
        internal float Hit(Ray ray)
        {
            var o = ray.origin - transform.position;
            var dir = ray.direction;
            if (Radius > 0)
            {
                var b = Vector3.Dot(o, dir);
                var disc = b * b - Vector3.Dot(o, o) + Radius * Radius;
                var t = -b - MathF.Sqrt(disc);
                return disc < 0 || t < 0 ? Mathf.Infinity : t;
            }
            float near = 0, far = Mathf.Infinity;
            for (var i = 0; i < 3; i++)
            {
                var t1 = (-Half[i] - o[i]) / dir[i];
                var t2 = (Half[i] - o[i]) / dir[i];
                if (dir[i] == 0 && MathF.Abs(o[i]) > Half[i]) return Mathf.Infinity;
                if (dir[i] == 0) continue;
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            return near <= far ? near : Mathf.Infinity;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 Half => size / 2;
    }

    // a sphere, not a capsule
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;

        /// <summary>
        /// Unlike Unity's SimpleMove, this moves straight through colliders, adds no gravity, and
        /// always returns true rather than whether the controller is grounded.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            transform.position += new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
            return true;
        }
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            StandIn.Running<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0
                && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                && c.Gap(position, Vector3.zero, radius) <= 0).ToArray();

        /// <summary>
        /// Every running collider is tested whatever its layer or isTrigger, whereas Unity's
        /// overload without a mask skips the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (var collider in StandIn.Running<Collider>())
            {
                var distance = collider.Hit(ray);
                if (distance == Mathf.Infinity || distance > maxDistance || hitInfo.collider && distance >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, distance = distance, collider = collider };
            }
            return hitInfo.collider;
        }
    }

    public static class LayerMask
    {
        private static readonly List<string> Names = new List<string> { "Default" };

        /// <summary>
        /// An unknown name is added as a new layer here, whereas Unity returns -1 for a layer name
        /// it does not know.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!Names.Contains(layerName)) Names.Add(layerName);
            return Names.IndexOf(layerName);
        }
    }
}
