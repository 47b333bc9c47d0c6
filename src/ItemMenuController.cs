/*
 * Acts as the static entry point for the item menu: ShowMenu sets inMenu, shows the canvas and
 * rebuilds the item blocks, while HideMenu only hides it.
 */
using UnityEngine;

public class ItemMenuController : MonoBehaviour
{
    public static ItemMenuController menuController;

    public bool inMenu;

    public GameObject menuCanvas;

    public GameObject DialogueBox;

    public DialogueText Dialogue;

    private void Awake()
    {
        menuController = this;
    }

    public void ShowMenu()
    {
        inMenu = true;
        menuCanvas.SetActive(true);

        ItemMenuListBlocksController.menuListBlocksController.PopulateListBlocks();
    }
    public void HideMenu()
    {
        inMenu = false;
        menuCanvas.SetActive(false);
    }
}
