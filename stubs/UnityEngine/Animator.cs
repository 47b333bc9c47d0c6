// Stand-in for the Unity engine, not Unity's code: the Animator is a parameter store with no state
// machine. Host API Animator.SetClipEvent stands for the animation assets: when that parameter is
// set, the animator sends the function to its object some seconds later.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        /// <summary>
        /// Always false here, whatever state the animator is in; Unity's IsName compares the name
        /// with the state the layer is in.
        /// </summary>
        public bool IsName(string name) { return false; }
    }

    public class Animator : Behaviour
    {
        static readonly List<(Animator animator, double due, int frame, string function)> pending = new List<(Animator, double, int, string)>();

        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, List<(float seconds, string function)>> clipEvents = new Dictionary<string, List<(float, string)>>();

        /// <summary>Host API: setting <paramref name="parameter"/> sends <paramref name="function"/>
        /// to this object <paramref name="seconds"/> later.</summary>
        public void SetClipEvent(string parameter, float seconds, string function)
        {
            if (!clipEvents.TryGetValue(parameter, out var list))
                clipEvents[parameter] = list = new List<(float, string)>();
            list.Add((seconds, function));
        }

        void Play(string parameter)
        {
            if (clipEvents.TryGetValue(parameter, out var list))
                foreach (var e in list)
                    pending.Add((this, Engine.Now + e.seconds, Engine.FrameCount, e.function));
        }

        internal static void Clear()
        {
            pending.Clear();
        }

        internal static void RunClipEvents()
        {
            foreach (var e in pending.ToArray())
            {
                if (e.animator.destroyed)
                {
                    pending.Remove(e);
                    continue;
                }
                if (Engine.FrameCount <= e.frame || Engine.Now < e.due - 1e-6)
                    continue;
                pending.Remove(e);
                if (e.animator.enabled && e.animator.gameObject.activeInHierarchy)
                    e.animator.gameObject.SendMessage(e.function, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (value)
                Play(name);
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool v) && v;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float v) ? v : 0f;
        }

        public void SetTrigger(string name)
        {
            bools[name] = true;
            Play(name);
        }

        public bool IsInTransition(int layerIndex)
        {
            // Always false here; Unity returns true while a transition on that layer is running.
            return false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // A default struct here; Unity fills it with the layer's current state.
            return new AnimatorStateInfo();
        }
    }

    public class Animation : Behaviour
    {
        public bool Play()
        {
            return true;
        }
    }
}
