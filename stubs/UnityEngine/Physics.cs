// Stand-in for the Unity engine's physics, without dynamics: colliders have world bounds,
// raycasts hit the nearest one, and each fixed step sends OnTriggerEnter / OnCollisionEnter for
// the colliders that start to overlap. Rigidbodies keep their settings; nothing moves by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Vector3 localCenter { get { return Vector3.zero; } }
        internal virtual Vector3 localSize { get { return Vector3.one; } }
        // The box's world bounds through the transform.
        public Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = localCenter + Vector3.Scale(localSize * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.TransformPoint(corner);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 localCenter { get { return center; } }
        internal override Vector3 localSize { get { return size; } }
    }

    // No mesh: the unit box of its transform.
    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // The change is applied to velocity at once, with no fixed-step time factor. Unity's
            // Force and Acceleration modes spread the push over one fixed step. Here a Force of 10
            // on mass 2 adds 5, and an Acceleration of 10 adds the full 10.
            velocity += mode == ForceMode.Impulse || mode == ForceMode.Force ? force / mass : force;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Live()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject g in EngineHost.Objects())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components) if (c is Collider && ((Collider)c).enabled && !c.destroyed) list.Add((Collider)c);
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = float.MaxValue;
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d = c.bounds.IntersectRay(ray);
                if (d < 0 || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
            }
            return best < float.MaxValue;
        }
        /// <summary>
        /// Without a mask, this stub tests every layer. Unity's overload uses the default raycast
        /// layers, which leave out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.MaxValue, ~0); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        // One fixed step: the pairs that start to overlap get their enter messages.
        internal static void Step()
        {
            List<Collider> live = Live();
            Bounds[] b = live.ConvertAll(c => c.bounds).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (ReferenceEquals(live[i].gameObject, live[j].gameObject) || !b[i].Intersects(b[j])) continue;
                    now.Add((live[i], live[j]));
                    if (!touching.Contains((live[i], live[j]))) entered.Add((live[i], live[j]));
                }
            touching = now;
            foreach (var (a, c) in entered)
            {
                if (a.destroyed || c.destroyed) continue;
                // Messages go to any overlapping pair here, even when neither object has a
                // Rigidbody. Unity sends trigger and collision messages only when at least one
                // side has one.
                if (a.isTrigger || c.isTrigger) { Send(a, "OnTriggerEnter", c); Send(c, "OnTriggerEnter", a); }
                else { Send(a, "OnCollisionEnter", new Collision { collider = c }); Send(c, "OnCollisionEnter", new Collision { collider = a }); }
            }
        }

        static void Send(Collider to, string message, object arg)
        {
            foreach (MonoBehaviour mb in to.gameObject.GetComponents<MonoBehaviour>()) EngineHost.Call(mb, message, arg);
        }
    }
}
