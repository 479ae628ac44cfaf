// Stand-in for the Unity engine (UnityEngine): not the engine, a plain replacement so the game's scripts build and run.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool liveEnabled; // OnEnable has run and OnDisable not yet
        internal bool started;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        public override string name
        {
            get { return go != null ? go.name : base.name; }
        }

        internal virtual bool EnabledFlag => true;
        internal virtual void EngineOnEnable() { }
        internal virtual void EngineOnDisable() { }
        internal virtual void EngineTick(float deltaTime) { }

        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        /// <summary>
        /// In this stub enabled can only be read; in Unity it can also be set, which runs OnEnable
        /// or OnDisable.
        /// </summary>
        public bool enabled
        {
            get { return enabledValue; }
        }

        internal void SetEnabledNoNotify(bool value) => enabledValue = value;
        internal override bool EnabledFlag => enabledValue;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = this };
            co.Stack.Push(routine);
            World.Coroutines.Add(co);
            World.Advance(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in World.Coroutines)
            {
                if (co.Owner == this)
                    co.Done = true;
            }
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Quaternion localRot = Quaternion.identity;

        /// <summary>
        /// In this stub parent can only be read; in Unity, assigning it reparents the transform as
        /// SetParent does with worldPositionStays true.
        /// </summary>
        public Transform parent { get => parentTransform; }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                    t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("SetParent: a transform can't be parented to itself or its own child.");
                return;
            }
            SetParentNoNotify(p, worldPositionStays);
            World.RefreshActivation(gameObject);
        }

        internal void SetParentNoNotify(Transform p, bool worldPositionStays = false)
        {
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = p == null ? null : p;
            parentTransform?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = parentTransform == null ? ws : Divide(ws, parentTransform.lossyScale);
            }
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, p))
                    return true;
            }
            return false;
        }

        // Direct child by name, or a "a/b" path; inactive children count too.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion localRotation { get => localRot; set => localRot = Quaternion.Normalize(value); }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * Quaternion.Normalize(value);
        }

        /// <summary>
        /// In this stub eulerAngles can only be read, while Unity's can also be set.
        /// </summary>
        public Vector3 eulerAngles { get => rotation.eulerAngles; }

        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        /// <summary>
        /// In this stub forward can only be read; in Unity, setting it turns the transform to look
        /// along the new vector.
        /// </summary>
        public Vector3 forward { get => rotation * Vector3.forward; }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void Rotate(Vector3 eulers) => localRotation = localRot * Quaternion.Euler(eulers);

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);

        private static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
    }
}
