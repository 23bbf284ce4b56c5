// Stand-in for the Unity engine (not Unity's code): 2D colliders as axis-aligned boxes, overlap
// queries, trigger messages, layers and impulses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static string[] names = new string[0];

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>The project's layer names, the first being layer 0, as its settings would hold them.</summary>
        public static void SetNames(params string[] layerNames) => names = layerNames;

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
            => layerNames.Select(NameToLayer).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }

    public enum CapsuleDirection2D { Vertical, Horizontal }

    public enum ForceMode2D { Force, Impulse }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        internal abstract Vector2 Size { get; }

        /// <summary>The box that holds the collider, with the object's scale and rotation.</summary>
        public Bounds bounds
        {
            get
            {
                var half = Vector3.Scale(Size, transform.lossyScale) / 2;
                var right = transform.rotation * Vector3.right;
                var up = transform.rotation * Vector3.up;
                var extents = new Vector3(Mathf.Abs(right.x * half.x) + Mathf.Abs(up.x * half.y), Mathf.Abs(right.y * half.x) + Mathf.Abs(up.y * half.y));
                return new Bounds(transform.TransformPoint(offset), extents * 2);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        /// <summary>When set, the size follows the SpriteRenderer's size.</summary>
        public bool autoTiling;

        internal override Vector2 Size => autoTiling && GetComponent<SpriteRenderer>() is SpriteRenderer sprite ? sprite.size : size;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 Size => size;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;

        /// <summary>
        /// No mass is modelled here. The force or impulse changes velocity as it would for a body
        /// of mass 1, while Unity divides it by the body's mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!isKinematic)
            {
                velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
            }
        }
    }

    public static class Physics2D
    {
        private static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add(Layers(layer1, layer2));
            }
            else
            {
                ignored.Remove(Layers(layer1, layer2));
            }
        }

        private static (int, int) Layers(int layer1, int layer2) => (Math.Min(layer1, layer2), Math.Max(layer1, layer2));

        /// <summary>
        /// The angle argument is ignored in this stub, so the box is always axis-aligned, while
        /// Unity rotates it by that angle.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
            => Colliders(layerMask).FirstOrDefault(c => Overlap(c.bounds, point, size / 2));

        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask)
            => Fill(results, Colliders(layerMask).Where(c => Overlap(c.bounds, point, size / 2)));

        /// <summary>The capsule is taken as its box.</summary>
        public static int OverlapCapsuleNonAlloc(Vector2 point, Vector2 size, CapsuleDirection2D direction, float angle, Collider2D[] results, int layerMask)
            => OverlapBoxNonAlloc(point, size, angle, results, layerMask);

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            return Fill(results, Colliders(layerMask).Where(c =>
            {
                var b = c.bounds;
                float dx = Math.Max(Math.Abs(point.x - b.center.x) - b.extents.x, 0);
                float dy = Math.Max(Math.Abs(point.y - b.center.y) - b.extents.y, 0);
                return dx * dx + dy * dy <= radius * radius;
            }));
        }

        private static int Fill(Collider2D[] results, IEnumerable<Collider2D> found)
        {
            int count = 0;
            foreach (var collider in found.Take(results.Length))
            {
                results[count++] = collider;
            }
            return count;
        }

        internal static bool Overlap(Bounds b, Vector2 center, Vector2 extents)
            => Math.Abs(b.center.x - center.x) < b.extents.x + extents.x && Math.Abs(b.center.y - center.y) < b.extents.y + extents.y;

        internal static IEnumerable<Collider2D> Colliders(int layerMask = ~0)
            => Engine.scene.Where(go => go.activeInHierarchy && (layerMask & 1 << go.layer) != 0)
                .SelectMany(go => go.components.OfType<Collider2D>()).Where(c => c.enabled);

        /// <summary>
        /// Moves the bodies, then sends OnTriggerEnter2D and OnTriggerExit2D to both objects of each pair that
        /// begins or stops overlapping: one of them a trigger, one with a Rigidbody2D, on layers that collide.
        /// </summary>
        internal static void Simulate(float deltaTime)
        {
            // Bodies only drift with their own velocity: no gravity or drag acts on them here,
            // unlike Unity's dynamic bodies.
            foreach (var body in Engine.scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody2D>()))
            {
                body.transform.position += (Vector3)(body.velocity * deltaTime);
            }

            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Only trigger pairs are tracked. Two solid colliders pass through each other
                    // with no OnCollisionEnter2D, and no OnTriggerStay2D is ever sent, unlike
                    // Unity.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger)
                        && (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null)
                        && !ignored.Contains(Layers(a.gameObject.layer, b.gameObject.layer))
                        && Overlap(a.bounds, b.bounds.center, b.bounds.extents))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in now.Except(touching).ToList())
            {
                Message(a, b, "OnTriggerEnter2D");
            }
            foreach (var (a, b) in touching.Except(now).ToList())
            {
                Message(a, b, "OnTriggerExit2D");
            }
            touching = now;
        }

        private static void Message(Collider2D a, Collider2D b, string message)
        {
            foreach (var component in a.gameObject.components.ToArray())
            {
                Engine.Send(component, message, b);
            }
            foreach (var component in b.gameObject.components.ToArray())
            {
                Engine.Send(component, message, a);
            }
        }

        internal static void Clear()
        {
            ignored.Clear();
            touching.Clear();
        }
    }
}
