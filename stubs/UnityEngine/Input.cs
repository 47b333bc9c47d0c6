// Stand-in for the Unity engine, not Unity's code: keyboard input given by the host with
// Input.SetKey. GetKeyDown is true only in the first frame a key is held.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Host API: holds or releases a key; frames stepped from now on see it.</summary>
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld)
                held.Add(key);
            else
                held.Remove(key);
        }

        internal static void BeginFrame()
        {
            down.Clear();
            foreach (KeyCode k in held)
                if (!heldLastFrame.Contains(k))
                    down.Add(k);
        }

        internal static void EndFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }

        internal static void Clear()
        {
            held.Clear();
            heldLastFrame.Clear();
            down.Clear();
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                // An unknown axis name logs an error and reads as 0 in this stub, unlike Unity,
                // which throws an ArgumentException.
                default:
                    Debug.LogError("Input Axis " + axisName + " is not setup.");
                    return 0f;
            }
        }

        static float Axis(KeyCode a, KeyCode b)
        {
            return GetKey(a) || GetKey(b) ? 1f : 0f;
        }
    }
}
