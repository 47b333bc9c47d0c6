// Stand-in for the Unity engine, not Unity's code: the frame loop, object lifetime and scenes, with
// the small host API a program or a test uses to drive it (Engine.Step, Reset, RegisterScene,
// QuitRequested).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static string pendingScene;

        internal static string ActiveSceneName = "";
        internal static int FrameCount;
        internal static double Now;
        internal static float DeltaTime = 1f / 60f;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>Registers the code that builds a scene's objects when SceneManager.LoadScene loads it.</summary>
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        /// <summary>Runs one frame: scene load, Start, Update, coroutines, physics messages,
        /// LateUpdate, OnGUI, end-of-frame coroutines, destroys, then time moves on. As in Unity,
        /// objects destroyed before rendering are gone by the time end-of-frame coroutines run.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            FrameCount++;
            DeltaTime = deltaTime;
            Input.BeginFrame();
            if (pendingScene != null)
                CompleteSceneLoad();
            RunStarts();
            Call("Update");
            Coroutines.RunFramePass();
            Physics2D.SendContactMessages();
            Call("LateUpdate");
            GUILayout.BeginFrame();
            Call("OnGUI");
            GUILayout.EndFrame();
            ProcessDestroys();
            Coroutines.RunEndOfFramePass();
            ProcessDestroys();
            AudioSource.AdvanceAll(deltaTime);
            Now += deltaTime;
            Input.EndFrame();
        }

        /// <summary>Destroys every object, persistent ones too, and clears input, time and scenes.</summary>
        public static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(objects))
                if (go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            components.Clear();
            destroyQueue.Clear();
            sceneBuilders.Clear();
            pendingScene = null;
            ActiveSceneName = "";
            FrameCount = 0;
            Now = 0;
            QuitRequested = false;
            Coroutines.Clear();
            Input.Clear();
            GUILayout.Clear();
            Physics2D.Clear();
            Animator.Clear();
            AudioSource.Clear();
        }

        internal static void RequestSceneLoad(string name)
        {
            pendingScene = name;
        }

        static void CompleteSceneLoad()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in new List<GameObject>(objects))
                if (!go.destroyed && go.transform.parent == null && !go.persistent)
                    DestroyNow(go);
            ActiveSceneName = name;
            // Unity writes no log message when a scene finishes loading; this stub logs one on
            // every load.
            Debug.Log("Loaded scene '" + name + "'");
            if (sceneBuilders.TryGetValue(name, out Action build))
                build();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return new List<GameObject>(objects);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            components.Add(c);
            if (c.gameObject.activeInHierarchy)
                Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed)
                return;
            c.awoken = true;
            // Only Awake is sent; Unity also sends OnEnable right after Awake to an enabled
            // behaviour on an active object, and that message is not sent here.
            Messages.Invoke(c, "Awake");
        }

        /// <summary>Objects of the subtree that are active before a change, so the change can tell
        /// which ones wake up and which ones stop.</summary>
        internal static List<GameObject> ActiveSubtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            CollectSubtree(root.transform, list);
            return list.FindAll(g => g.activeInHierarchy);
        }

        static void CollectSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.Children())
                CollectSubtree(child, list);
        }

        internal static void ActivationChanged(GameObject root, List<GameObject> activeBefore)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(root.transform, subtree);
            foreach (GameObject go in subtree)
            {
                bool wasActive = activeBefore.Contains(go);
                // Deactivation only stops coroutines and activation only sends Awake to components
                // not yet awake; Unity also sends OnDisable and OnEnable to enabled behaviours on
                // these changes.
                if (wasActive && !go.activeInHierarchy)
                    foreach (Component c in go.ComponentList)
                        if (c is MonoBehaviour mb)
                            Coroutines.StopAll(mb);
                if (!wasActive && go.activeInHierarchy)
                    foreach (Component c in new List<Component>(go.ComponentList))
                        Awaken(c);
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                List<Component> ready = components.FindAll(c => c.awoken && !c.started && !c.destroyed
                    && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled));
                if (ready.Count == 0)
                    return;
                foreach (Component c in ready)
                {
                    if (c.started || c.destroyed || !c.gameObject.activeInHierarchy)
                        continue;
                    c.started = true;
                    Messages.Invoke(c, "Start");
                }
            }
        }

        /// <summary>Calls the message on every started, enabled component of an active object, the
        /// most recently added first.</summary>
        static void Call(string method)
        {
            Component[] all = components.ToArray();
            for (int i = all.Length - 1; i >= 0; i--)
            {
                Component c = all[i];
                if (c.destroyed || !c.started || !c.gameObject.activeInHierarchy)
                    continue;
                if (c is Behaviour b && !b.enabled)
                    continue;
                Messages.Invoke(c, method);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Now + delay));
        }

        static void ProcessDestroys()
        {
            List<KeyValuePair<Object, double>> due = destroyQueue.FindAll(e => e.Value <= Now + 1e-9);
            destroyQueue.RemoveAll(e => e.Value <= Now + 1e-9);
            foreach (KeyValuePair<Object, double> entry in due)
            {
                if (entry.Key.destroyed)
                    continue;
                if (entry.Key is GameObject go)
                    DestroyNow(go);
                else if (entry.Key is Component c)
                    DestroyComponent(c);
                else
                    entry.Key.destroyed = true;
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (Transform child in go.transform.Children())
                DestroyNow(child.gameObject);
            foreach (Component c in new List<Component>(go.ComponentList))
                if (!(c is Transform))
                    DestroyComponent(c);
            go.transform.Detach();
            go.transform.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed || c is Transform)
                return;
            if (c is MonoBehaviour mb)
                Coroutines.StopAll(mb);
            // Only OnDestroy is sent; Unity first sends OnDisable to an enabled behaviour on an
            // active object.
            if (c.awoken)
                Messages.Invoke(c, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
            Physics2D.Forget(c);
        }
    }
}
