// Stand-in for the Unity engine (UnityEngine): not the engine, a plain replacement so the game's scripts build and run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse }
    public enum ConfigurableJointMotion { Locked, Limited, Free }
    public enum JointProjectionMode { None, PositionAndRotation }

    // Holds the values set on it; there is no physics simulation.
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float drag;
        public float mass = 1f;

        public Vector3 position { get => transform.position; }
        public Quaternion rotation { get => transform.rotation; }

        /// <summary>
        /// Velocity changes at once instead of at the next physics step, and no torque or movement
        /// follows, since nothing simulates.
        /// </summary>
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
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
        public bool autoConfigureConnectedAnchor = true;
        public float breakForce = Mathf.Infinity;
        public bool enablePreprocessing = true;
        public float connectedMassScale = 1f;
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
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 velocity { get; internal set; }
    }

    // Counts what it emits and keeps the collision events the host simulates; nothing is drawn.
    public class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position;
        }

        [NonSerialized] private int emitted;
        [NonSerialized] private readonly Dictionary<GameObject, List<ParticleCollisionEvent>> events =
            new Dictionary<GameObject, List<ParticleCollisionEvent>>();

        public int particleCount => emitted;

        // The host's part (not Unity API): where the last Emit(EmitParams, ...) put its particles.
        public Vector3 LastEmitPosition { get; private set; }

        /// <summary>
        /// Both do nothing, so emission never stops and particleCount only grows, unlike Unity,
        /// where particles die and the count falls.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void Emit(int n) => emitted += Math.Max(0, n);

        public void Emit(EmitParams emitParams, int n)
        {
            LastEmitPosition = emitParams.position;
            Emit(n);
        }

        /// <summary>
        /// Gives whatever SimulateCollision last stored for go, on every later call too; Unity
        /// reports only the collisions from the current step.
        /// </summary>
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
            var list = new List<ParticleCollisionEvent>();
            for (int i = 0; i < count; i++)
                list.Add(new ParticleCollisionEvent { intersection = intersection, velocity = velocity });
            events[other] = list;
            gameObject.SendMessage("OnParticleCollision", other, SendMessageOptions.DontRequireReceiver);
            other.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
