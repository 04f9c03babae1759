// Stand-in for Unity's serializer as far as objects are concerned: which fields it keeps (public or
// [SerializeField], of a serializable type), the fresh values the loader gives them, and
// Instantiate's copy of an object tree with the references inside the copy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Decides which fields Unity would serialize and fills null class, string, array and list
    /// fields as the loader does. Cloner copies object trees through CopyFields, with references
    /// inside the copy remapped by map.
    /// </summary>
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                List<FieldInfo> fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                        fields.Add(f);
                    }
                }
                cached = fields.ToArray();
                fieldCache[type] = cached;
                return cached;
            }
        }

        public static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable && t.Assembly != typeof(object).Assembly;
        }

        private static bool IsElementType(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);
        }

        private static bool NeedsFreshValue(Type t)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsValueType) return false;
            return true;
        }

        public static object FreshValue(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            object value = Activator.CreateInstance(t, true);
            InitializeFields(value, depth + 1);
            return value;
        }

        /// <summary>Gives the serialized fields that are still null a fresh value, as Unity's loader does.</summary>
        public static void InitializeSerializedFields(object target) { InitializeFields(target, 0); }

        private static void InitializeFields(object target, int depth)
        {
            // Nested values deeper than depth seven are left unset here, a shallower cut than
            // Unity's serialization depth limit of ten levels.
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (!NeedsFreshValue(f.FieldType) || f.GetValue(target) != null) continue;
                f.SetValue(target, FreshValue(f.FieldType, depth));
            }
        }

        /// <summary>Copies a serialized value, remapping object references found in map.</summary>
        public static object CopyValue(object value, IDictionary<UnityEngine.Object, UnityEngine.Object> map, int depth)
        {
            if (value == null) return null;
            if (value is UnityEngine.Object o) return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (t.IsValueType && t.Namespace == "UnityEngine") return value;
            if (depth > 7) return null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            object result = Activator.CreateInstance(t, true);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        public static void CopyFields(object source, object target, IDictionary<UnityEngine.Object, UnityEngine.Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }
    }

    internal static class Cloner
    {
        [ThreadStatic] private static int cloning;

        public static bool Cloning { get { return cloning > 0; } }

        public static UnityEngine.Object Clone(UnityEngine.Object original, Transform parent, bool hasPose, Tuple<Vector3, Quaternion> pose)
        {
            if (UnityEngine.Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                UnityEngine.Object copy = (UnityEngine.Object)Activator.CreateInstance(original.GetType(), true);
                Serialization.CopyFields(original, copy, null, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            cloning++;
            try
            {
                root = CloneTree(source, parent != null && parent.gameObject.isAsset, map, pairs);
                root.name = source.name + "(Clone)";
                foreach (var pair in pairs)
                {
                    Serialization.CopyFields(pair.Key, pair.Value, map, 0);
                    Serialization.InitializeSerializedFields(pair.Value);
                }
                if (parent != null) root.transform.SetParent(parent, hasPose);
                if (hasPose)
                {
                    root.transform.position = pose.Item1;
                    root.transform.rotation = pose.Item2;
                }
            }
            finally
            {
                cloning--;
            }
            if (!Engine.IsLoading && root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneTree(GameObject source, bool asset, Dictionary<UnityEngine.Object, UnityEngine.Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Type[] types = source.transform is RectTransform ? new[] { typeof(RectTransform) } : null;
            GameObject go = new GameObject(source.name, asset, types);
            go.tag = source.tag;
            go.layer = source.layer;
            go.isStatic = source.isStatic;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.transform, go.transform));
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = Engine.CreateComponent(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.gameObject.destroyed) continue;
                GameObject childCopy = CloneTree(child.gameObject, asset, map, pairs);
                childCopy.transform.AttachTo(go.transform);
            }
            return go;
        }
    }
}
