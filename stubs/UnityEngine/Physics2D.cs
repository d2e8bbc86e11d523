// Stand-in of the Unity engine (not the engine): 2D physics (bodies moved by velocity, colliders, queries, trigger messages), written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Moves its object by velocity each physics step; a body under another body is not carried
    /// along by that one's motion. There is no gravity and no solid collision response.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        public Vector2 position => transform.position;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>
    /// A collider's shape in world space: a point, a segment or a polygon, grown by radius.
    /// </summary>
    internal struct Shape
    {
        public Vector2[] points;
        public float radius;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>
        /// The Rigidbody2D on this object or the nearest parent that has one.
        /// </summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract Shape WorldShape();

        internal Vector2 World(Vector2 local) => transform.TransformPoint(local + offset);

        internal float WorldScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape WorldShape() => new Shape { points = new[] { World(Vector2.zero) }, radius = radius * WorldScale() };
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Shape WorldShape()
        {
            float x = size.x / 2f, y = size.y / 2f;
            return new Shape { points = new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) } };
        }
    }

    public enum CapsuleDirection2D
    {
        Vertical,
        Horizontal
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);
        public CapsuleDirection2D direction = CapsuleDirection2D.Vertical;

        internal override Shape WorldShape()
        {
            bool vertical = direction == CapsuleDirection2D.Vertical;
            float r = (vertical ? size.x : size.y) / 2f;
            float half = Mathf.Max((vertical ? size.y : size.x) / 2f - r, 0f);
            Vector2 axis = vertical ? new Vector2(0f, half) : new Vector2(half, 0f);
            return new Shape { points = new[] { World(-axis), World(axis) }, radius = r * WorldScale() };
        }
    }

    /// <summary>
    /// Points in local space; a new one is the unit square.
    /// </summary>
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Shape WorldShape() => new Shape { points = points.Select(World).ToArray() };
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => _touching.Clear();

        private static List<(Collider2D collider, Shape shape)> Colliders(int layerMask)
        {
            return EngineHost.SceneComponents().OfType<Collider2D>()
                .Where(c => c.enabled && (layerMask & (1 << c.m_GameObject.layer)) != 0)
                .Select(c => (c, c.WorldShape())).ToList();
        }

        /// <summary>
        /// Every collider on the layers of layerMask within radius of point, triggers included.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Shape circle = new Shape { points = new[] { point }, radius = radius };
            return Colliders(layerMask).Where(c => Distance(c.shape, circle) <= c.shape.radius + radius).Select(c => c.collider).ToArray();
        }

        /// <summary>
        /// The first collider along the ray; a ray that starts inside a collider hits it at distance
        /// 0. A miss has no collider and distance 0.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = default;
            float bestT = float.PositiveInfinity;
            foreach ((Collider2D collider, Shape shape) in Colliders(layerMask))
            {
                float t = RayEntry(shape, origin, dir);
                if (t <= distance && t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D { collider = collider, point = origin + dir * t, distance = t };
                }
            }
            return best;
        }

        /// <summary>
        /// One physics step: bodies move by velocity, then trigger messages go to both objects of
        /// each overlapping pair where one is a trigger and one has a body: OnTriggerEnter2D when
        /// they start to overlap, OnTriggerStay2D every step while they do.
        /// </summary>
        internal static void Simulate(float dt)
        {
            // Each body goes from its own world position: one under a moving body is not carried
            // along by it (parents are placed first).
            var moves = EngineHost.SceneComponents().OfType<Rigidbody2D>()
                .Select(b => (body: b, to: b.transform.position + (Vector3)(b.velocity * dt))).ToList();
            foreach (var move in moves.OrderBy(m => Depth(m.body.transform)))
            {
                move.body.transform.position = move.to;
            }
            List<(Collider2D collider, Shape shape)> all = Colliders(~0);
            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i].collider, b = all[j].collider;
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if (bodyA == null && bodyB == null || bodyA == bodyB) continue;
                    if (Distance(all[i].shape, all[j].shape) > all[i].shape.radius + all[j].shape.radius) continue;
                    touching.Add((a, b));
                }
            }
            HashSet<(Collider2D, Collider2D)> before = _touching;
            _touching = touching;
            foreach ((Collider2D a, Collider2D b) in touching)
            {
                string message = before.Contains((a, b)) ? null : "OnTriggerEnter2D";
                foreach (string m in new[] { message, "OnTriggerStay2D" }.Where(m => m != null))
                {
                    if (a.isActiveAndEnabled && b.isActiveAndEnabled) a.m_GameObject.SendMessage(m, b);
                    if (a.isActiveAndEnabled && b.isActiveAndEnabled) b.m_GameObject.SendMessage(m, a);
                }
            }
        }

        private static int Depth(Transform t) => t.parent == null ? 0 : 1 + Depth(t.parent);

        private static float Distance(Shape a, Shape b)
        {
            if (Inside(a, b.points[0]) || Inside(b, a.points[0])) return 0f;
            float best = float.PositiveInfinity;
            for (int i = 0; i < Edges(a); i++)
            {
                for (int j = 0; j < Edges(b); j++)
                {
                    best = Math.Min(best, SegmentDistance(a.points[i], a.points[(i + 1) % a.points.Length], b.points[j], b.points[(j + 1) % b.points.Length]));
                }
            }
            return best;
        }

        private static int Edges(Shape s) => s.points.Length < 3 ? Math.Max(1, s.points.Length - 1) : s.points.Length;

        private static bool Inside(Shape s, Vector2 p)
        {
            if (s.points.Length < 3) return false;
            bool inside = false;
            for (int i = 0, j = s.points.Length - 1; i < s.points.Length; j = i++)
            {
                Vector2 a = s.points[i], b = s.points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        private static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        private static float PointSegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float t = ab.sqrMagnitude == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return (p - (a + ab * t)).magnitude;
        }

        private static float SegmentDistance(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if ((d1 > 0) != (d2 > 0) && (d3 > 0) != (d4 > 0) && d1 != 0 && d2 != 0 && d3 != 0 && d4 != 0) return 0f;
            return Math.Min(Math.Min(PointSegmentDistance(a, c, d), PointSegmentDistance(b, c, d)),
                Math.Min(PointSegmentDistance(c, a, b), PointSegmentDistance(d, a, b)));
        }

        /// <summary>
        /// How far along the unit direction the ray enters the shape: 0 from inside, infinity on a
        /// miss.
        /// </summary>
        private static float RayEntry(Shape s, Vector2 origin, Vector2 dir)
        {
            Shape point = new Shape { points = new[] { origin } };
            if (Distance(s, point) <= s.radius) return 0f;
            float best = float.PositiveInfinity;
            for (int i = 0; i < Edges(s); i++)
            {
                Vector2 a = s.points[i], b = s.points[(i + 1) % s.points.Length];
                best = Math.Min(best, Math.Min(RayCircle(origin, dir, a, s.radius), RayCircle(origin, dir, b, s.radius)));
                Vector2 edge = b - a;
                if (edge.sqrMagnitude == 0f) continue;
                Vector2 normal = new Vector2(-edge.y, edge.x).normalized * s.radius;
                best = Math.Min(best, Math.Min(RaySegment(origin, dir, a + normal, b + normal), RaySegment(origin, dir, a - normal, b - normal)));
            }
            return best;
        }

        private static float RaySegment(Vector2 origin, Vector2 dir, Vector2 a, Vector2 b)
        {
            Vector2 edge = b - a;
            float denominator = Cross(dir, edge);
            if (Math.Abs(denominator) < 1e-9f) return float.PositiveInfinity;
            float t = Cross(a - origin, edge) / denominator;
            float u = Cross(a - origin, dir) / denominator;
            return t >= 0f && u >= 0f && u <= 1f ? t : float.PositiveInfinity;
        }

        private static float RayCircle(Vector2 origin, Vector2 dir, Vector2 center, float radius)
        {
            if (radius <= 0f) return float.PositiveInfinity;
            Vector2 m = origin - center;
            float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - radius * radius;
            float discriminant = b * b - c;
            if (discriminant < 0f) return float.PositiveInfinity;
            float t = -b - Mathf.Sqrt(discriminant);
            return t >= 0f ? t : float.PositiveInfinity;
        }
    }
}
