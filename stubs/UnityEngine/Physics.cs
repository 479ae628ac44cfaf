// Stand-in for the Unity engine (UnityEngine): not the engine, a plain replacement so the game's scripts build and run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum ConfigurableJointMotion { Locked, Limited, Free }
    public enum JointProjectionMode { None, PositionAndRotation, PositionOnly }

    // Holds the values set on it; there is no physics simulation.
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float drag;
        public float angularDrag = 0.05f;
        public float mass = 1f;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 p) => position = p;
        public void MoveRotation(Quaternion r) => rotation = r;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
                return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) =>
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            float falloff = explosionRadius > 0f ? Mathf.Clamp01(1f - Vector3.Distance(position, explosionPosition) / explosionRadius) : 1f;
            Vector3 dir = (position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(dir * explosionForce * falloff, mode);
        }
    }

    public struct SoftJointLimit
    {
        public float limit;
        public float bounciness;
        public float contactDistance;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
        public Vector3 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
        public float breakForce = Mathf.Infinity;
        public float breakTorque = Mathf.Infinity;
        public bool enableCollision;
        public bool enablePreprocessing = true;
        public float connectedMassScale = 1f;
        public float massScale = 1f;

        // The host's part (not Unity API): what the physics engine does when a joint breaks.
        public void Break()
        {
            if (this == null)
                return;
            gameObject.SendMessage("OnJointBreak", breakForce, SendMessageOptions.DontRequireReceiver);
            Destroy(this);
        }
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion = ConfigurableJointMotion.Free;
        public JointProjectionMode projectionMode = JointProjectionMode.None;
        public bool configuredInWorldSpace;
        public SoftJointLimit lowAngularXLimit;
        public SoftJointLimit highAngularXLimit;
        public SoftJointLimit angularYLimit;
        public SoftJointLimit angularZLimit;
        public SoftJointLimit linearLimit;
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 velocity { get; internal set; }
    }

    // Counts what it emits and keeps the collision events the host simulates; nothing is drawn.
    public class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position;
            public Vector3 velocity;
        }

        [NonSerialized] private bool playing;
        [NonSerialized] private int emitted;
        [NonSerialized] private readonly Dictionary<GameObject, List<ParticleCollisionEvent>> events =
            new Dictionary<GameObject, List<ParticleCollisionEvent>>();

        public bool isPlaying => playing;
        public int particleCount => emitted;

        // The host's part (not Unity API): where the last Emit(EmitParams, ...) put its particles.
        public Vector3 LastEmitPosition { get; private set; }

        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Emit(int n) => emitted += Math.Max(0, n);

        public void Emit(EmitParams emitParams, int n)
        {
            LastEmitPosition = emitParams.position;
            Emit(n);
        }

        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            if (go != null && events.TryGetValue(go, out List<ParticleCollisionEvent> kept))
                collisionEvents.AddRange(kept);
            return collisionEvents.Count;
        }

        // The host's part (not Unity API): count particles hit `other`, then both sides hear OnParticleCollision.
        public void SimulateCollision(GameObject other, Vector3 intersection, Vector3 velocity, int count = 1)
        {
            if (other == null)
                return;
            Vector3 normal = (-velocity).normalized;
            var list = new List<ParticleCollisionEvent>();
            for (int i = 0; i < count; i++)
                list.Add(new ParticleCollisionEvent { intersection = intersection, normal = normal, velocity = velocity });
            events[other] = list;
            gameObject.SendMessage("OnParticleCollision", other, SendMessageOptions.DontRequireReceiver);
            other.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
