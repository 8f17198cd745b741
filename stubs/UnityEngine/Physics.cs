// Stand-in for the Unity engine's physics: gravity and rigidbody integration each fixed step. There
// is no collision detection; the host delivers contacts (Host.Collide/Leave/Trigger).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        internal static void Contact(GameObject a, GameObject b, Vector3 normal, bool enter)
        {
            foreach (var (body, other, n) in new[] { (a, b, normal), (b, a, -normal) })
            {
                Rigidbody rb = body.GetComponent<Rigidbody>();
                if (rb == null) continue;
                rb.contacts.RemoveAll(c => c.other == other);
                if (enter) rb.contacts.Add((other, n));
            }
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Host.world.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToArray())
            {
                rb.velocity += (rb.acceleration + (rb.useGravity ? gravity : Vector3.zero)) * dt;
                rb.acceleration = Vector3.zero;
                Collider own = rb.GetComponent<Collider>();
                if (own != null && !own.enabled) rb.contacts.Clear();
                foreach (var contact in rb.contacts)
                {
                    // A resting contact: no motion into the surface it touches.
                    float into = Vector3.Dot(rb.velocity, contact.normal);
                    if (into < 0) rb.velocity -= contact.normal * into;
                }
                rb.transform.position += rb.velocity * dt;
            }
        }
    }

    public class Rigidbody : Component
    {
        internal Vector3 acceleration;
        internal List<(GameObject other, Vector3 normal)> contacts = new List<(GameObject, Vector3)>();
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float m = Mathf.Max(mass, 1e-7f);
            switch (mode)
            {
                case ForceMode.Force: acceleration += force / m; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: velocity += force / m; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
    }

    public class Collider : Component
    {
        /// <summary>
        /// Here this is a plain flag that Physics.Step reads only to drop the body's own contacts,
        /// whereas disabling a collider in Unity takes it out of the physics simulation.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider { }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        internal Collision(GameObject other, Vector3 normal)
        {
            gameObject = other;
            collider = other.GetComponent<Collider>();
            contacts = new[] { new ContactPoint { normal = normal } };
        }

        public GameObject gameObject { get; }
        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
    }
}
