/*
 * Keeps keyboard focus on the menu. recentSelection, updated by each block's OnSelect, is selected
 * at Start and selected again in any frame where the event system has nothing selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuListBlocksSelectionController : MonoBehaviour
{
    public static MenuListBlocksSelectionController menuListBlocksSelectionController;
    public GameObject recentSelection;

    void Awake()
    {
        menuListBlocksSelectionController = this;
    }

    void Start()
    {
        EventSystem.current.SetSelectedGameObject(recentSelection);
    }

    // Update is called once per frame
    void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == null) {
            EventSystem.current.SetSelectedGameObject(recentSelection);
        }
    }
}
