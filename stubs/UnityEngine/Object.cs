// Stand-in for the Unity engine (UnityEngine): not the engine, a plain replacement so the game's scripts build and run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        // Virtual so that a Component can pass its name through to its GameObject.
        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Compares references only, so a destroyed object's Equals(null) is false, while Unity's
        /// Equals treats a destroyed object as null just as == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Cloner.Clone(original, parent, true, position, rotation);

        // The stand-in destroys at once, not at the end of the frame as Unity does.
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
                return;
            if (obj is GameObject go)
                World.DestroyGameObject(go);
            else if (obj is Component c)
                World.DestroyComponent(c);
            else
                obj.destroyed = true;
        }
    }

    // Instantiate's copy of a GameObject hierarchy, with references into the original remapped into the copy.
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        public static T Clone<T>(T original, Transform parent, bool setPose, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null)
            {
                // Assets such as clips and textures: a shallow copy is enough.
                Object asset = original.ShallowCopy();
                asset.name = original.name + " (Clone)";
                return (T)asset;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyHierarchy(source, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    foreach (FieldInfo f in FieldsOf(from.GetType()))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(from), map));
                }
            }
            root.name = source.name + " (Clone)";
            if (parent != null)
                root.transform.SetParentNoNotify(parent);
            if (!setPose && parent == null && source.transform.parent != null)
            {
                setPose = true;
                position = source.transform.position;
                rotation = source.transform.rotation;
            }
            if (setPose)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            World.RefreshActivation(root);
            return (T)map[original];
        }

        private static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var copy = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            copy.SetActiveNoNotify(src.activeSelf);
            map[src] = copy;
            map[src.transform] = copy.transform;
            copy.transform.localPosition = src.transform.localPosition;
            copy.transform.localRotation = src.transform.localRotation;
            copy.transform.localScale = src.transform.localScale;
            foreach (Component c in src.Components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component nc = copy.AddComponentInternal(c.GetType(), false);
                if (c is Behaviour b)
                    ((Behaviour)nc).SetEnabledNoNotify(b.enabled);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
                CopyHierarchy(child.gameObject, map).transform.SetParentNoNotify(copy.transform);
            return copy;
        }

        // Fields below the engine's base classes: all of them for engine types, the serialized ones for scripts.
        private static FieldInfo[] FieldsOf(Type type)
        {
            if (FieldCache.TryGetValue(type, out FieldInfo[] cached))
                return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (World.IsEngineType(t) ? !f.IsDefined(typeof(NonSerializedAttribute), false) : IsSerialized(f))
                        list.Add(f);
                }
            }
            return FieldCache[type] = list.ToArray();
        }

        // Unity serializes public fields (and [SerializeField] ones, which no script here uses), never auto-property backing fields.
        private static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(CompilerGeneratedAttribute), false) &&
            f.IsPublic;

        // Lists, arrays and [Serializable] instances are deep-copied; engine objects are remapped; the rest is shared.
        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null field stays null; Unity's serializer would give a [Serializable] class field
            // a fresh instance instead.
            if (value == null || value is string)
                return value;
            if (value is Object)
                return map.TryGetValue(value, out object mapped) ? mapped : value;
            Type t = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map));
                return list;
            }
            if (!t.IsClass || !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly || value is Delegate)
                return value;
            // Through the map, an instance shared by two fields, or a cycle, comes out shared in
            // the copy; Unity's serializer duplicates such shared references instead.
            if (map.TryGetValue(value, out object done))
                return done;
            // Built fresh (initializers run), then the serialized fields copied in, as Unity's deserializer does.
            object inst = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[value] = inst;
            for (Type bt = t; bt != typeof(object); bt = bt.BaseType)
            {
                foreach (FieldInfo f in bt.GetFields(Declared))
                {
                    if (IsSerialized(f))
                        f.SetValue(inst, CopyValue(f.GetValue(value), map));
                }
            }
            return inst;
        }
    }
}
