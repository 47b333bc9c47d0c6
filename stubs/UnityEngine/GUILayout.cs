// Stand-in for the Unity engine, not Unity's code: immediate-mode GUI without drawing. Button
// records its label (host API GUILayout.Buttons, the labels drawn last frame) and returns true once
// after the host calls GUILayout.Click(label). Layout calls do nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        static readonly List<string> drawing = new List<string>();
        static readonly List<string> clicks = new List<string>();
        static string[] drawn = new string[0];

        /// <summary>Host API: the button labels drawn in the last frame.</summary>
        public static IReadOnlyList<string> Buttons { get { return drawn; } }

        /// <summary>Host API: the next time a button with this label is drawn, it reports a click.</summary>
        public static void Click(string label)
        {
            clicks.Add(label);
        }

        internal static void BeginFrame()
        {
            drawing.Clear();
        }

        internal static void EndFrame()
        {
            drawn = drawing.ToArray();
        }

        internal static void Clear()
        {
            drawing.Clear();
            clicks.Clear();
            drawn = new string[0];
        }

        public static bool Button(string text)
        {
            drawing.Add(text);
            return clicks.Remove(text);
        }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}
