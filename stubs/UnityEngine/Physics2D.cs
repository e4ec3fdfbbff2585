// Stand-in for Unity's 2D physics: bodies fall by gravity and move by their velocity (no collision
// response); a trigger touches another collider while its OverlapPoint holds the other's object
// position, and starting or stopping to touch sends OnTriggerEnter2D / OnTriggerExit2D to both.
using System;
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;
        public RigidbodyConstraints2D constraints;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public bool OverlapPoint(Vector2 point) => !destroyed && enabled && gameObject.activeInHierarchy && Contains(point);

        internal virtual bool Contains(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);

        internal override bool Contains(Vector2 point)
        {
            Vector2 local = (Vector2)(Quaternion.Inverse(transform.rotation) * ((Vector3)point - transform.position)) - offset;
            // The box ignores the transform's scale, which Unity applies to the collider's size.
            return Math.Abs(local.x) < size.x / 2 && Math.Abs(local.y) < size.y / 2;
        }
    }

    /// <summary>A line: it has no area, so no point lies in it.</summary>
    public class EdgeCollider2D : Collider2D { }

    /// <summary>Covers the cells of the TilemapCollider2D beside it.</summary>
    public class CompositeCollider2D : Collider2D
    {
        public enum GeometryType { Outlines, Polygons }

        public GeometryType geometryType;

        internal override bool Contains(Vector2 point)
        {
            TilemapCollider2D tiles = GetComponent<TilemapCollider2D>();
            return tiles != null && tiles.Contains(point);
        }
    }

    public static class Physics2D
    {
        static List<(Collider2D a, Collider2D b)> touching = new List<(Collider2D, Collider2D)>();

        internal static void Clear() => touching.Clear();

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in EngineHost.ActiveComponents<Rigidbody2D>())
            {
                // Only FreezeAll stops a body here; FreezePositionX and FreezePositionY are
                // ignored and the velocity still moves both axes, unlike Unity, which holds the
                // frozen axis.
                if (body.constraints == RigidbodyConstraints2D.FreezeAll) continue;
                body.velocity.y -= 9.81f * body.gravityScale * dt;
                body.transform.position += new Vector3(body.velocity.x * dt, body.velocity.y * dt, 0);
            }

            List<Collider2D> colliders = new List<Collider2D>();
            List<bool> hasBody = new List<bool>();
            foreach (Collider2D c in EngineHost.ActiveComponents<Collider2D>())
                if (c.enabled && !(c is TilemapCollider2D tc && tc.usedByComposite))
                {
                    colliders.Add(c);
                    hasBody.Add(c.GetComponent<Rigidbody2D>() != null);
                }

            List<(Collider2D a, Collider2D b)> now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(hasBody[i] || hasBody[j])) continue;
                    if ((a.isTrigger && a.OverlapPoint(b.transform.position)) || (b.isTrigger && b.OverlapPoint(a.transform.position)))
                        now.Add((a, b));
                }

            List<(Collider2D a, Collider2D b)> before = touching;
            touching = now;
            foreach (var pair in before)
                if (!Contains(now, pair)) Send("OnTriggerExit2D", pair);
            foreach (var pair in now)
                if (!Contains(before, pair)) Send("OnTriggerEnter2D", pair);
        }

        static bool Contains(List<(Collider2D a, Collider2D b)> list, (Collider2D a, Collider2D b) pair) =>
            list.Exists(p => (ReferenceEquals(p.a, pair.a) && ReferenceEquals(p.b, pair.b)) || (ReferenceEquals(p.a, pair.b) && ReferenceEquals(p.b, pair.a)));

        static void Send(string message, (Collider2D a, Collider2D b) pair)
        {
            if (pair.a.gameObject.destroyed || pair.b.gameObject.destroyed) return;
            EngineHost.SendToObject(pair.a.gameObject, message, pair.b);
            EngineHost.SendToObject(pair.b.gameObject, message, pair.a);
        }
    }
}
