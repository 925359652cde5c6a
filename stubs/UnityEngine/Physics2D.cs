// Stand-in for Unity's 2D physics, done plainly: a Dynamic body moves by its velocity each fixed step,
// forces change velocities, a joint whose breakForce is 0 breaks at the next fixed step, and a circle
// cast of distance 0 finds the colliders within its radius. There is no collision detection: the
// engine's part sends trigger and collision messages itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static,
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    public class Rigidbody2D : Component
    {
        private RigidbodyType2D type;
        private Vector2 linearVelocity;
        private float spin;
        private bool awake = true;

        public float mass = 1f;
        /// <summary>
        /// Never read by Step, so angular drag has no effect here, unlike Unity, which slows a
        /// body's spin by it.
        /// </summary>
        public float angularDrag;
        public Vector2 centerOfMass;
        public bool simulated = true;

        public RigidbodyType2D bodyType
        {
            get { return type; }
            set
            {
                type = value;
                if (type == RigidbodyType2D.Static)
                {
                    linearVelocity = Vector2.zero;
                    spin = 0;
                }
            }
        }

        public Vector2 velocity
        {
            get { return linearVelocity; }
            set
            {
                if (type != RigidbodyType2D.Static)
                {
                    linearVelocity = value;
                    awake = true;
                }
            }
        }

        /// <summary>Degrees per second.</summary>
        public float angularVelocity
        {
            get { return spin; }
            set
            {
                if (type != RigidbodyType2D.Static)
                {
                    spin = value;
                    awake = true;
                }
            }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            // Read back from the transform's Euler angles, so it wraps into 0..360; Unity's
            // Rigidbody2D.rotation is not wrapped and can go past 360 or below 0.
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0, 0, value); }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type == RigidbodyType2D.Dynamic)
            {
                velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
            }
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type == RigidbodyType2D.Dynamic)
            {
                // Divides by mass, whereas Unity divides torque by the body's moment of inertia.
                angularVelocity += torque / mass * Mathf.Rad2Deg * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
            }
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            Vector2 r = position - (Vector2)transform.TransformPoint(centerOfMass);
            AddForce(force, mode);
            AddTorque(r.x * force.y - r.y * force.x, mode);
        }

        /// <summary>
        /// Sets the rotation at once; Unity's MoveRotation takes effect during the next physics
        /// step.
        /// </summary>
        public void MoveRotation(float angle)
        {
            rotation = angle;
        }

        public void Sleep()
        {
            awake = false;
            linearVelocity = Vector2.zero;
            spin = 0;
        }

        public void WakeUp()
        {
            awake = true;
        }

        public bool IsAwake()
        {
            return awake;
        }

        internal void Step(float dt)
        {
            // A body moves only by its own velocity: no gravity or linear drag is applied here,
            // while Unity pulls Dynamic bodies by gravity scaled by their gravityScale.
            if (type != RigidbodyType2D.Static && simulated && awake)
            {
                position += linearVelocity * dt;
                rotation += spin * dt;
            }
        }
    }

    public class Collider2D : Behaviour
    {
    }

    /// <summary>The 3D collider, only named by a message signature.</summary>
    public class Collider : Component
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public struct JointMotor2D
    {
        public float motorSpeed;
        public float maxMotorTorque;
    }

    public struct JointAngleLimits2D
    {
        public float min;
        public float max;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    public class FixedJoint2D : AnchoredJoint2D
    {
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance = 1f;
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public bool useMotor;
        public JointMotor2D motor;
        public bool useLimits;
        public JointAngleLimits2D limits;

        /// <summary>The body's rotation relative to the connected body's.</summary>
        public float jointAngle
        {
            get
            {
                float own = transform.eulerAngles.z;
                return connectedBody == null ? own : own - connectedBody.rotation;
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    /// <summary>What the engine's part hands to OnCollisionEnter2D/Stay2D: the other object and the contact points.</summary>
    public class Collision2D
    {
        public GameObject gameObject { get; }
        public ContactPoint2D[] contacts { get; }

        public Collision2D(GameObject other, params Vector2[] points)
        {
            gameObject = other;
            contacts = points.Select(p => new ContactPoint2D { point = p }).ToArray();
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>With distance 0: the enabled colliders whose object lies within the radius and whose layer is in the mask.</summary>
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            int count = 0;
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (count == results.Length)
                {
                    break;
                }
                // The direction is not used and distance only widens the radius, so this is a
                // plain overlap test on object positions rather than collider shapes; Unity sweeps
                // the circle's shape along direction for distance.
                if (!go.activeInHierarchy || (layerMask & 1 << go.layer) == 0 || Vector2.Distance(go.transform.position, origin) > radius + distance)
                {
                    continue;
                }
                Collider2D collider = go.GetComponents<Collider2D>().FirstOrDefault(c => c.enabled);
                if (collider != null)
                {
                    results[count++] = new RaycastHit2D { collider = collider };
                }
            }
            return count;
        }

        internal static void Step()
        {
            List<Component> all = Engine.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).ToList();
            foreach (Rigidbody2D body in all.OfType<Rigidbody2D>())
            {
                body.Step(Time.fixedDeltaTime);
            }
            // Joints here only break; they never hold bodies together, drive motors or enforce
            // angle limits as Unity's joints do.
            foreach (Joint2D joint in all.OfType<Joint2D>())
            {
                if (joint.enabled && !joint.destroyed && joint.breakForce <= 0)
                {
                    joint.gameObject.SendMessage("OnJointBreak2D", joint);
                    Engine.DestroyNow(joint);
                }
            }
        }
    }

    public struct LayerMask
    {
        private static readonly string[] names = { "player", "vehicle", "NormalCollider", "ground", "TriggerArea" };

        public static int NameToLayer(string layerName)
        {
            if (layerName == "Default")
            {
                return 0;
            }
            int i = Array.IndexOf(names, layerName);
            // Layer names come from this fixed list, so Unity's built-in names other than Default,
            // such as UI, give -1 here; Unity reads layer names from the project's layer settings.
            return i < 0 ? -1 : 8 + i;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
