/*
 * Keeps the item menu's selection alive and marked. It remembers the last selected block, restores
 * it whenever the EventSystem has nothing selected, and keeps the selector arrow 1.5 units left of
 * it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemMenuListBlocksSelectionController : MonoBehaviour
{
    public static ItemMenuListBlocksSelectionController menuListBlocksSelectionController;

    //Most recent toggle selection, needed to put it back as the selected gameobject if it was ever deselected
    public GameObject recentSelection;

    public GameObject selectorArrow;

    private void Awake()
    {
        menuListBlocksSelectionController = this;
    }

    private void Start()
    {
      EventSystem.current.SetSelectedGameObject(recentSelection);
    }

    private void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            // With nothing selected, ItemBlockController's key handling would never run, so the
            // last block is put back.
            EventSystem.current.SetSelectedGameObject(recentSelection);
        }

        if (recentSelection != null)
        {
            selectorArrow.transform.position = recentSelection.transform.position + (Vector3.left * 1.5f);
        }

    }

    public void ChangeSelection(GameObject newSelectedBlock)
    {
        recentSelection = newSelectedBlock;
        selectorArrow.transform.position = recentSelection.transform.position + (Vector3.left * 1.5f);
    }
}
