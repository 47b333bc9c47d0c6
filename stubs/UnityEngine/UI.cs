// Stand-in for the Unity engine, not Unity's code: UI text, images, selectables, the event system
// that tracks the selected object, and scene management.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Toggle : Selectable { }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped in this stub; Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    /// <summary>Tracks the selected object and tells its ISelectHandlers. The arrow keys move the
    /// selection as a list: up/left to the previous active selectable beside it, down/right to the
    /// next one.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        GameObject selected;

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        void Awake()
        {
            current = this;
        }

        void OnDestroy()
        {
            if (current == this)
                current = null;
        }

        /// <summary>
        /// Only OnSelect is sent here. Unity also sends OnDeselect to the previously selected
        /// object.
        /// </summary>
        public void SetSelectedGameObject(GameObject selection)
        {
            if (selection == selected)
                return;
            selected = selection;
            if (selection == null || !selection.activeInHierarchy)
                return;
            foreach (ISelectHandler handler in selection.GetComponents<ISelectHandler>())
                if (!(handler is Behaviour b) || b.enabled)
                    handler.OnSelect(new BaseEventData(this));
        }

        void Update()
        {
            if (selected == null || !selected.activeInHierarchy || selected.GetComponent<UI.Selectable>() == null)
                return;
            int step = Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.RightArrow) ? 1
                : Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.LeftArrow) ? -1 : 0;
            if (step == 0 || selected.transform.parent == null)
                return;
            List<GameObject> siblings = new List<GameObject>();
            foreach (Transform t in selected.transform.parent)
                if (t.gameObject.activeInHierarchy && t.GetComponent<UI.Selectable>() != null && !t.gameObject.destroyed)
                    siblings.Add(t.gameObject);
            int next = siblings.IndexOf(selected) + step;
            if (next >= 0 && next < siblings.Count)
                SetSelectedGameObject(siblings[next]);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The load completes at the start of the next Engine.Step.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.RequestSceneLoad(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveSceneName };
        }
    }
}
