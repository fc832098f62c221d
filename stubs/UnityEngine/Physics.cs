// Stands in for Unity's physics engine: Rigidbody, BoxCollider, Collision, ForceMode and the step that
// Engine.Frame runs first. Bodies are axis-aligned boxes sized by the transform's scale: gravity pulls
// them down to a floor at y = 0, drag slows them, a moving box stops against the other boxes, and two
// boxes that begin or end touching get OnCollisionEnter/OnCollisionExit.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The one force mode the game uses: the force is added to the velocity at once.</summary>
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        bool kinematic;

        /// <summary>A kinematic body is moved by its transform only, so it keeps no velocity.</summary>
        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                kinematic = value;
                if (value)
                    velocity = Vector3.zero;
            }
        }

        public float drag;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
                velocity += force;
        }
    }

    /// <summary>A box that never moves, sized by its transform's scale: walls.</summary>
    public class BoxCollider : Component
    {
    }

    public class Collision
    {
        public GameObject gameObject;

        public Collision(GameObject _gameObject)
        {
            gameObject = _gameObject;
        }
    }

    public static partial class Engine
    {
        const float Gravity = 9.81f;
        const float Floor = 0f;
        const float Contact = 0.01f;
        static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();

        static partial void StepPhysics(float dt)
        {
            var boxes = new List<Component>();
            foreach (var go in Objects)
            {
                if (go == null || !go.activeInHierarchy)
                    continue;
                Component c = go.GetComponent<Rigidbody>();
                if (c == null)
                    c = go.GetComponent<BoxCollider>();
                if (c != null)
                    boxes.Add(c);
            }

            foreach (var c in boxes)
            {
                var rb = c as Rigidbody;
                if (rb == null || rb.isKinematic)
                    continue;
                rb.velocity += Vector3.down * (Gravity * dt);
                rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                for (int a = 0; a < 3; a++)
                    Move(rb, a, Get(rb.velocity, a) * dt, boxes);
            }

            var now = new HashSet<(GameObject, GameObject)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if ((boxes[i] is Rigidbody || boxes[j] is Rigidbody) && Touch(boxes[i].transform, boxes[j].transform))
                        now.Add(Pair(boxes[i].gameObject, boxes[j].gameObject));
            foreach (var p in now)
                if (!touching.Contains(p))
                {
                    Collide("OnCollisionEnter", p.Item1, p.Item2);
                    Collide("OnCollisionEnter", p.Item2, p.Item1);
                }
            foreach (var p in touching)
                if (!now.Contains(p))
                {
                    Collide("OnCollisionExit", p.Item1, p.Item2);
                    Collide("OnCollisionExit", p.Item2, p.Item1);
                }
            touching = now;
        }

        static (GameObject, GameObject) Pair(GameObject a, GameObject b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        // Inactive and destroyed objects get no messages.
        static void Collide(string message, GameObject go, GameObject other)
        {
            if (go != null && other != null && go.activeInHierarchy)
                Send(go, message, new Collision(other));
        }

        static bool Touch(Transform s, Transform t)
        {
            Vector3 d = s.position - t.position, h = s.lossyScale / 2f, k = t.lossyScale / 2f;
            for (int a = 0; a < 3; a++)
                if (Mathf.Abs(Get(d, a)) > Mathf.Abs(Get(h, a)) + Mathf.Abs(Get(k, a)) + Contact)
                    return false;
            return true;
        }

        /// <summary>
        /// Moves the body by d along axis a, stopping at the first box in the way (one it does not
        /// already overlap) or at the floor; a stop clears the velocity along that axis.
        /// </summary>
        static void Move(Rigidbody rb, int a, float d, List<Component> boxes)
        {
            if (d == 0f)
                return;
            Transform t = rb.transform;
            Vector3 p = t.position, h = t.lossyScale / 2f;
            bool stop = false;
            foreach (var o in boxes)
            {
                if (o == rb)
                    continue;
                Vector3 q = o.transform.position, k = o.transform.lossyScale / 2f;
                bool inWay = true;
                for (int b = 0; b < 3; b++)
                    if (b != a && Mathf.Abs(Get(p, b) - Get(q, b)) >= Mathf.Abs(Get(h, b)) + Mathf.Abs(Get(k, b)) - 0.001f)
                        inWay = false;
                float gap = Mathf.Abs(Get(q, a) - Get(p, a)) - Mathf.Abs(Get(h, a)) - Mathf.Abs(Get(k, a));
                if (!inWay || (Get(q, a) - Get(p, a)) * d <= 0f || gap < -0.001f)
                    continue;
                if (Mathf.Abs(d) > gap)
                {
                    d = (d > 0f ? 1f : -1f) * Mathf.Max(gap, 0f);
                    stop = true;
                }
            }
            if (a == 1 && p.y - Mathf.Abs(h.y) + d < Floor)
            {
                d = Floor + Mathf.Abs(h.y) - p.y;
                stop = true;
            }
            t.position = Set(p, a, Get(p, a) + d);
            if (stop)
                rb.velocity = Set(rb.velocity, a, 0f);
        }

        static float Get(Vector3 v, int a)
        {
            return a == 0 ? v.x : a == 1 ? v.y : v.z;
        }

        static Vector3 Set(Vector3 v, int a, float f)
        {
            if (a == 0) v.x = f;
            else if (a == 1) v.y = f;
            else v.z = f;
            return v;
        }
    }
}
