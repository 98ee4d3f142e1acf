// Stand-in for UnityEngine's 2D physics, plain: gravity, forces and impulses into velocity, every
// body moved by its velocity, overlap contacts of circles and axis-aligned boxes, bodyless colliders
// that keep bodies out, and area queries by layer. A plain replacement written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public bool isKinematic;
        public bool freezeRotation;
        public Vector2 velocity;

        Vector2 force;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation => transform.angle;

        public void MoveRotation(float angle)
        {
            transform.angle = angle;
        }

        /// <summary>
        /// Changes the velocity only: no torque. A kinematic body takes no force.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic)
                return;
            // Unity would also add torque when the point is off the centre of mass.
            if (mode == ForceMode2D.Impulse)
                velocity += force / mass;
            else
                this.force += force;
        }

        internal void Step(float deltaTime)
        {
            if (!isKinematic)
                velocity += (Physics2D.gravity + force / mass) * deltaTime;
            force = Vector2.zero;
            position += velocity * deltaTime;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal Rigidbody2D body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D found)
                        return found;
                return null;
            }
        }

        internal Vector2 center => transform.position;

        /// <summary>
        /// Half the size of the box that holds the collider.
        /// </summary>
        internal abstract Vector2 extents { get; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            }
        }

        internal override Vector2 extents => new Vector2(worldRadius, worldRadius);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// The box stays axis-aligned whatever the transform's angle, unlike Unity, where it turns
        /// with the transform.
        /// </summary>
        internal override Vector2 extents
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Vector2(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y)) / 2;
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            gravity = new Vector2(0, -9.81f);
            ignoredLayers.Clear();
            touching.Clear();
        }

        /// <summary>
        /// A project setting: objects on these two layers make no contact.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
                ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
            else
                ignoredLayers.Remove((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
        }

        static List<Collider2D> Colliders()
        {
            var colliders = new List<Collider2D>();
            foreach (var component in Host.components)
                if (component is Collider2D collider && collider.enabled && !collider.isTrigger && collider.gameObject.activeInHierarchy)
                    colliders.Add(collider);
            return colliders;
        }

        internal static void Step(float deltaTime)
        {
            foreach (var component in Host.components.ToArray())
                if (component is Rigidbody2D body && body.gameObject.activeInHierarchy)
                    body.Step(deltaTime);

            var colliders = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var messages = new List<Action>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.body, bodyB = b.body;
                    bool dynamicA = bodyA != null && !bodyA.isKinematic, dynamicB = bodyB != null && !bodyB.isKinematic;
                    int layerA = a.gameObject.layer, layerB = b.gameObject.layer;
                    if (bodyA == bodyB || !(dynamicA || dynamicB) || ignoredLayers.Contains((Math.Min(layerA, layerB), Math.Max(layerA, layerB))))
                        continue;
                    if (!Overlap(a, b, out Vector2 point, out Vector2 push))
                        continue;
                    // When both colliders have bodies, neither is moved or slowed and only
                    // messages go out, unlike Unity, which separates them.
                    if (bodyB == null)
                        PushOut(bodyA, push);
                    else if (bodyA == null)
                        PushOut(bodyB, -push);
                    string message = touching.Contains((a, b)) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                    now.Add((a, b));
                    messages.Add(() => Send(a.gameObject, message, b.gameObject, point));
                    messages.Add(() => Send(b.gameObject, message, a.gameObject, point));
                }
            // Pairs that stopped touching are just dropped and no OnCollisionExit2D is sent,
            // unlike Unity.
            touching = now;
            foreach (var message in messages)
                message();
        }

        static void Send(GameObject to, string message, GameObject other, Vector2 point)
        {
            var collision = new Collision2D { gameObject = other, contacts = new[] { new ContactPoint2D { point = point } } };
            foreach (var component in to.components.ToArray())
                if (component is MonoBehaviour behaviour && !to.destroyed)
                    Host.Send(behaviour, message, collision);
        }

        /// <summary>
        /// Moves the body out of a bodyless collider and stops its velocity into it.
        /// </summary>
        static void PushOut(Rigidbody2D body, Vector2 push)
        {
            if (body.isKinematic || push.magnitude == 0)
                return;
            body.position += push;
            Vector2 normal = push.normalized;
            float into = Vector2.Dot(body.velocity, normal);
            if (into < 0)
                body.velocity -= normal * into;
        }

        /// <summary>
        /// The contact point is the box's point closest to the circle's centre, or the middle of
        /// two boxes' overlap; push is how far a must move to leave b.
        /// </summary>
        static bool Overlap(Collider2D a, Collider2D b, out Vector2 point, out Vector2 push)
        {
            point = push = Vector2.zero;
            if (a is CircleCollider2D circle && b is BoxCollider2D box)
                return CircleBox(circle, box, out point, out push);
            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                bool overlap = CircleBox((CircleCollider2D)b, (BoxCollider2D)a, out point, out push);
                push = -push;
                return overlap;
            }
            if (a is BoxCollider2D && b is BoxCollider2D)
            {
                Vector2 ea = a.extents, eb = b.extents, d = a.center - b.center;
                float overlapX = ea.x + eb.x - Mathf.Abs(d.x), overlapY = ea.y + eb.y - Mathf.Abs(d.y);
                if (overlapX <= 0 || overlapY <= 0)
                    return false;
                point = new Vector2(
                    (Mathf.Max(a.center.x - ea.x, b.center.x - eb.x) + Mathf.Min(a.center.x + ea.x, b.center.x + eb.x)) / 2,
                    (Mathf.Max(a.center.y - ea.y, b.center.y - eb.y) + Mathf.Min(a.center.y + ea.y, b.center.y + eb.y)) / 2);
                push = overlapX < overlapY ? new Vector2(Mathf.Sign(d.x) * overlapX, 0) : new Vector2(0, Mathf.Sign(d.y) * overlapY);
                return true;
            }
            // Two circles never touch here, unlike Unity, where circle colliders collide.
            return false;
        }

        static bool CircleBox(CircleCollider2D circle, BoxCollider2D box, out Vector2 point, out Vector2 push)
        {
            Vector2 c = circle.center, b = box.center, e = box.extents;
            float r = circle.worldRadius;
            point = new Vector2(Mathf.Clamp(c.x, b.x - e.x, b.x + e.x), Mathf.Clamp(c.y, b.y - e.y, b.y + e.y));
            Vector2 d = c - point;
            push = Vector2.zero;
            if (e.x <= 0 || e.y <= 0 || d.magnitude >= r)
                return false;
            if (d.magnitude > 0)
            {
                push = d.normalized * (r - d.magnitude);
                return true;
            }
            Vector2 inside = c - b;
            float outX = e.x - Mathf.Abs(inside.x) + r, outY = e.y - Mathf.Abs(inside.y) + r;
            push = outX < outY ? new Vector2(Mathf.Sign(inside.x) * outX, 0) : new Vector2(0, Mathf.Sign(inside.y) * outY);
            return true;
        }

        /// <summary>
        /// Fills results with the colliders on the mask's layers whose boxes touch the area, and
        /// counts them.
        /// </summary>
        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask)
        {
            Vector2 min = new Vector2(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y));
            Vector2 max = new Vector2(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
            int count = 0;
            foreach (var collider in Colliders())
            {
                // Circles are tested by their bounding square, unlike Unity, which tests the
                // collider's real shape.
                Vector2 c = collider.center, e = collider.extents;
                if (count < results.Length && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && c.x - e.x <= max.x && c.x + e.x >= min.x && c.y - e.y <= max.y && c.y + e.y >= min.y)
                    results[count++] = collider;
            }
            return count;
        }
    }

    public static class LayerMask
    {
        /// <summary>
        /// The project's layer names by number.
        /// </summary>
        public static string[] layerNames = { "Default" };

        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);

        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (var name in names)
                if (NameToLayer(name) >= 0)
                    mask |= 1 << NameToLayer(name);
            return mask;
        }
    }
}
