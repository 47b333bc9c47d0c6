// Stand-in for the Unity engine, not Unity's code: calls a method by name on a component, looking
// on its runtime class first and then its bases, any visibility. A method that returns IEnumerator
// is started as a coroutine; an exception is logged and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Looks up a method by name on the most-derived class that has a matching one, and caches the
    /// result by type, name, whether a value is passed and the value's runtime type, misses
    /// included. With a value, a one-parameter method that accepts it beats a parameterless one.
    /// Without a value, the parameterless one wins, and otherwise an optional parameter gets its
    /// default. Send, Invoke and StartByName all go through Call, which logs exceptions and starts
    /// IEnumerator results as coroutines.
    /// </summary>
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, bool, Type), MethodInfo> cache = new Dictionary<(Type, string, bool, Type), MethodInfo>();

        /// <summary>Most-derived method of that name that takes the value (or none), or null.</summary>
        static MethodInfo Find(Type type, string name, object value, bool hasValue)
        {
            (Type, string, bool, Type) key = (type, name, hasValue, value == null ? null : value.GetType());
            if (cache.TryGetValue(key, out MethodInfo cached))
                return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo none = null, one = null;
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethod)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0)
                        none = m;
                    else if (ps.Length == 1 && (hasValue ? Accepts(ps[0].ParameterType, value) : ps[0].IsOptional))
                        one = m;
                }
                found = hasValue ? one ?? none : none ?? one;
            }
            cache[key] = found;
            return found;
        }

        static bool Accepts(Type parameter, object value)
        {
            return value == null ? !parameter.IsValueType : parameter.IsInstanceOfType(value);
        }

        static object[] Arguments(MethodInfo m, object value, bool hasValue)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0)
                return null;
            return new object[] { hasValue ? value : ps[0].DefaultValue };
        }

        /// <summary>Calls the method; returns false when the component has none of that name.</summary>
        static bool Call(Component c, string name, object value, bool hasValue, out Coroutine coroutine)
        {
            coroutine = null;
            MethodInfo m = Find(c.GetType(), name, value, hasValue);
            if (m == null)
                return false;
            object result;
            try
            {
                result = m.Invoke(c, Arguments(m, value, hasValue));
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return true;
            }
            if (result is IEnumerator routine && c is MonoBehaviour mb)
                coroutine = Coroutines.Start(mb, routine, name);
            return true;
        }

        /// <summary>An engine message such as Awake, Start, Update or OnDestroy.</summary>
        internal static void Invoke(Component c, string name)
        {
            Call(c, name, null, false, out Coroutine unused);
        }

        internal static bool Invoke(Component c, string name, object value)
        {
            return Call(c, name, value, true, out Coroutine unused);
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
                foreach (Component c in new List<Component>(go.ComponentList))
                    if (!c.destroyed && c is MonoBehaviour)
                        received |= Call(c, name, value, hasValue, out Coroutine unused);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static Coroutine StartByName(MonoBehaviour mb, string name, object value, bool hasValue)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            if (!Call(mb, name, value, hasValue, out Coroutine coroutine))
                Debug.LogError("Coroutine '" + name + "' couldn't be started! (" + mb.GetType().Name + ")");
            return coroutine;
        }
    }
}
