// Stand-in for the Unity engine (UnityEngine): not the engine, a plain replacement so the game's scripts build and run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool beingDestroyed;
        private readonly Transform tr;
        private bool selfActive = true;
        private string tagValue = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            World.Objects.Add(this);
            tr = (Transform)AddComponentInternal(typeof(Transform), false);
        }

        public Transform transform => tr;
        public bool activeSelf => selfActive;

        public bool activeInHierarchy =>
            !destroyed && !beingDestroyed && selfActive && (tr.parentTransform == null || tr.parentTransform.gameObject.activeInHierarchy);

        public string tag
        {
            get { return tagValue; }
            // This stub accepts any tag and turns null or empty into "Untagged", whereas Unity
            // throws when the tag isn't defined in the project's tag list.
            set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public void SetActive(bool value)
        {
            if (destroyed || selfActive == value)
                return;
            selfActive = value;
            World.RefreshActivation(this);
        }

        internal void SetActiveNoNotify(bool value) => selfActive = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => AddComponentInternal(componentType, true);

        internal Component AddComponentInternal(Type type, bool notify)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a component type that can be added.");
                return null;
            }
            if (type == typeof(Transform) && tr != null)
                return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            Components.Add(c);
            World.Components.Add(c);
            if (notify)
                World.Reconcile(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in Components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in Components)
            {
                if (!c.destroyed && c is T t)
                    list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = CollectInChildren<T>(includeInactive, true);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => CollectInChildren<T>(includeInactive, false);

        private T[] CollectInChildren<T>(bool includeInactive, bool firstOnly)
        {
            var list = new List<T>();
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0 && !(firstOnly && list.Count > 0))
            {
                GameObject g = stack.Pop();
                if (!includeInactive && !g.activeInHierarchy)
                    continue;
                list.AddRange(g.GetComponents<T>());
                for (int i = g.tr.children.Count - 1; i >= 0; i--)
                    stack.Push(g.tr.children[i].gameObject);
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parentTransform)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= World.Send(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
