// Plain stand-in for the Unity engine's 2D physics: bodies moved by their velocity, boxes turned
// with their transforms, trigger enter and exit, and raycasts against layer masks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public sealed class Rigidbody2D : Component
    {
        [NonSerialized] internal readonly HashSet<Collider2D> contacts = new HashSet<Collider2D>();

        public Vector2 linearVelocity { get; set; }
    }

    public abstract class Collider2D : Behaviour
    {
        /// <summary>The shape's corners in world space, in order around it.</summary>
        internal abstract Vector2[] Corners();
    }

    public sealed class BoxCollider2D : Collider2D
    {
        static readonly (int, int)[] signs = { (-1, -1), (1, -1), (1, 1), (-1, 1) };

        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; }

        internal override Vector2[] Corners() =>
            signs.Select(s => (Vector2)transform.TransformPoint(new Vector2(offset.x + s.Item1 * size.x / 2, offset.y + s.Item2 * size.y / 2))).ToArray();
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Vector2 point;
    }

    public static class Physics2D
    {
        /// <summary>The nearest enabled collider on a layer in the mask; one the ray starts inside is hit at 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            var nearest = new RaycastHit2D();
            foreach (Collider2D collider in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                float? entry = Entry(collider.Corners(), origin, direction, distance);
                if (entry.HasValue && (nearest.collider is null || entry < nearest.distance))
                    nearest = new RaycastHit2D { collider = collider, distance = entry.Value, point = origin + direction * entry.Value };
            }
            return nearest;
        }

        /// <summary>The physics step: each body moves by its velocity, then its trigger contacts are updated.</summary>
        internal static void Simulate()
        {
            foreach (Rigidbody2D body in Engine.Objects.SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList())
            {
                GameObject owner = body.gameObject;
                owner.transform.position += (Vector3)(body.linearVelocity * Time.deltaTime);
                // Taken per body, so what an earlier body's triggers changed is seen.
                List<Collider2D> colliders = Colliders().ToList();
                List<Collider2D> own = colliders.Where(c => c.gameObject == owner).ToList();
                List<Collider2D> touching = colliders.Where(c => c.gameObject != owner && own.Any(o => Overlap(o.Corners(), c.Corners()))).ToList();
                foreach (Collider2D other in touching.Where(c => !body.contacts.Contains(c)))
                {
                    body.contacts.Add(other);
                    Engine.Tell(owner, "OnTriggerEnter2D", other);
                }
                foreach (Collider2D other in body.contacts.Where(c => !touching.Contains(c)).ToList())
                {
                    body.contacts.Remove(other);
                    Engine.Tell(owner, "OnTriggerExit2D", other);
                }
            }
        }

        static IEnumerable<Collider2D> Colliders() => Engine.Objects.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);

        static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        /// <summary>Where a ray enters a convex polygon within the distance, clipped edge by edge.</summary>
        static float? Entry(Vector2[] polygon, Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 centre = polygon.Aggregate(Vector2.zero, (sum, p) => sum + p) / polygon.Length;
            float enter = 0, exit = distance;
            for (int i = 0; i < polygon.Length; i++)
            {
                Vector2 corner = polygon[i], edge = polygon[(i + 1) % polygon.Length] - corner;
                var outward = new Vector2(edge.y, -edge.x);
                if (Dot(outward, centre - corner) > 0)
                    outward = outward * -1;
                float along = Dot(outward, direction), gap = Dot(outward, corner - origin);
                if (along == 0)
                {
                    if (gap < 0)
                        return null;
                    continue;
                }
                if (along < 0)
                    enter = Math.Max(enter, gap / along);
                else
                    exit = Math.Min(exit, gap / along);
                if (enter > exit)
                    return null;
            }
            return enter;
        }

        /// <summary>Separating axes: two convex polygons overlap unless one edge normal keeps them apart.</summary>
        static bool Overlap(Vector2[] a, Vector2[] b) => !Normals(a).Concat(Normals(b)).Any(axis =>
            a.Max(p => Dot(p, axis)) < b.Min(p => Dot(p, axis)) || b.Max(p => Dot(p, axis)) < a.Min(p => Dot(p, axis)));

        static IEnumerable<Vector2> Normals(Vector2[] polygon) =>
            polygon.Select((p, i) => polygon[(i + 1) % polygon.Length] - p).Select(e => new Vector2(-e.y, e.x));
    }
}
