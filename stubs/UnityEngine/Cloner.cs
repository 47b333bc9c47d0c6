// Stand-in for the Unity engine, not Unity's code: what Unity's serializer does for scripts. A new
// script's serialized fields start filled (empty strings, arrays and lists, new [Serializable]
// objects); Instantiate copies serialized fields, and references into the copied hierarchy point at
// the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>Instance fields below the engine's own base classes; for the game's scripts only
        /// the ones Unity serializes, for the stand-in's own components all of them.</summary>
        static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (t.Assembly == engine ? !f.IsInitOnly : Serialized(f))
                        yield return f;
        }

        static bool Serialized(FieldInfo f)
        {
            // Backing fields of auto-properties are never treated as serialized here, even with
            // [field: SerializeField], which Unity does serialize.
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute)))
                return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && SerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return SerializableElement(t.GetGenericArguments()[0]);
            return SerializableElement(t);
        }

        static bool SerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static void InitSerializedDefaults(object target)
        {
            if (target.GetType().Assembly != engine)
                FillDefaults(target, 0);
        }

        static void FillDefaults(object target, int depth)
        {
            if (depth > 7)
                return;
            for (Type t = target.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!Serialized(f) || f.GetValue(target) != null)
                        continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                        f.SetValue(target, "");
                    else if (ft.IsArray)
                        f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType)
                        f.SetValue(target, Activator.CreateInstance(ft));
                    else if (!typeof(Object).IsAssignableFrom(ft) && ft.IsClass)
                    {
                        object value = RuntimeHelpers.GetUninitializedObject(ft);
                        ConstructorInfo ctor = ft.GetConstructor(Type.EmptyTypes);
                        if (ctor != null)
                            ctor.Invoke(value, null);
                        f.SetValue(target, value);
                        FillDefaults(value, depth + 1);
                    }
                }
        }

        internal static GameObject CloneHierarchy(GameObject source, Vector3? position)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject clone = CloneObject(source, null, map, pairs);
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = position ?? source.transform.position;
            clone.transform.localScale = source.transform.lossyScale;
            foreach ((Component from, Component to) in pairs)
            {
                foreach (FieldInfo f in CopiedFields(from.GetType()))
                    f.SetValue(to, Copy(f.GetValue(from), map, 0));
                if (from is Behaviour b)
                    ((Behaviour)to).enabled = b.enabled;
            }
            foreach ((Component from, Component to) in pairs)
                Engine.ComponentAdded(to);
            return clone;
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject clone = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf)
                clone.SetActive(false);
            map[source] = clone;
            if (source.transform is RectTransform)
                clone.transform.ToRectTransform();
            map[source.transform] = clone.transform;
            if (parent != null)
                clone.transform.SetParent(parent, false);
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(clone);
                clone.ComponentList.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.Children())
                if (!child.gameObject.destroyed)
                    CloneObject(child.gameObject, clone.transform, map, pairs);
            return clone;
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                case Delegate _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(Copy(item, map, depth + 1));
                    return newList;
                case IDictionary dict:
                    IDictionary newDict = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry e in dict)
                        newDict.Add(e.Key, Copy(e.Value, map, depth + 1));
                    return newDict;
            }
            Type t = value.GetType();
            if (t.IsValueType || depth > 7 || !t.IsDefined(typeof(SerializableAttribute), false))
                return value;
            object copy = RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != null; bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(Fields))
                    f.SetValue(copy, t.Assembly == engine || Serialized(f) ? Copy(f.GetValue(value), map, depth + 1) : f.GetValue(value));
            return copy;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
